/*
 * Models the reply to a Lookup request: a list of results, each holding four elapsed timings, the
 * matched Hit entries and optional LSC hits. A Hit extends Entry with a score, a bitmask of
 * freckle kinds, a fragment flag with ranges, an unambiguity verdict and a tag list. An LSCHit
 * pairs a range with a hit count and a target string. Json.NET builds Hit and LSCHit through their
 * JsonConstructor-marked constructors, while LookupResult has only a private constructor.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using static NGTM.Model.Commands.LookupResult.Result.Hit;

namespace NGTM.Model.Commands
{
    public class LookupResult : Command<Lookup>
    {
        /// <summary>
        /// Private, so no outside code can create a LookupResult with new; the base receives null.
        /// </summary>
        private LookupResult() : base(null) { }

        [JsonProperty("results")]
        public List<Result> Results { get; private set; }

        public class Result
        {
            [JsonProperty("elapsed1")]
            public float Elapsed1 { get; private set; }

            [JsonProperty("elapsed2")]
            public float Elapsed2 { get; private set; }

            [JsonProperty("elapsed3")]
            public float Elapsed3 { get; private set; }

            [JsonProperty("elapsed4")]
            public float Elapsed4 { get; private set; }

            [JsonProperty("hits")]
            public List<Hit> Hits { get; private set; }

            /// <summary>
            /// NullValueHandling.Ignore leaves this property out of written JSON when it is null,
            /// and skips a JSON null on reading.
            /// </summary>
            [JsonProperty("lscHits", NullValueHandling = NullValueHandling.Ignore)]
            public List<LSCHit> LSCHits { get; private set; }

            public class Hit : Entry
            {
                /// <summary>
                /// Json.NET uses this constructor. The score arrives as a ushort, so a deserialized
                /// score lies in 0 to 65535 before it is stored in the int Score.
                /// </summary>
                [JsonConstructor]
                public Hit(Segment source, Segment target, string pContext, string nContext, string dContext, Dictionary<string, MetaItem> metaMap, ushort score, FreckleTypes freckles, UnambiguityCheckResult unambiguity)
                    : base(source, target, pContext, nContext, dContext, metaMap)
                {
                    Score = score;
                    Freckles = freckles;
                    Unambiguity = unambiguity;
                }

                /// <summary>
                /// Builds a hit from an existing Entry through the base Entry(entry) constructor.
                /// Here score is an int, so it has no ushort limit.
                /// </summary>
                public Hit(Entry entry, int score, FreckleTypes freckles, UnambiguityCheckResult unambiguity) : base(entry)
                {
                    Score = score;
                    Freckles = freckles;
                    Unambiguity = unambiguity;
                }

                [JsonProperty("_score")]
                public int Score { get; private set; }

                /// <summary>
                /// The values are distinct powers of two, so several kinds can be combined with
                /// bitwise OR. For example, Whitespace | LetterCase = 1 | 4 = 5, and all six
                /// together give 63, which fits in the byte.
                /// </summary>
                public enum FreckleTypes : byte
                {
                    Whitespace = 1,
                    Punctuation = 2,
                    LetterCase = 4,
                    Format = 8,
                    Entity = 16,
                    Tag = 32
                }

                [JsonProperty("freckles")]
                public FreckleTypes Freckles { get; private set; }

                [JsonProperty("fragmentHit")]
                public bool FragmentHit { get; private set; }

                [JsonProperty("fragmentRanges", NullValueHandling = NullValueHandling.Ignore)]
                public List<RangeInfo> FragmentRanges { get; set; }

                /// <summary>
                /// Populate together with DefaultValue makes a missing unambiguity field read as
                /// Undefined (2), rather than the enum's zero value, Unambiguous.
                /// </summary>
                [JsonProperty("unambiguity", DefaultValueHandling = DefaultValueHandling.Populate), System.ComponentModel.DefaultValue(UnambiguityCheckResult.Undefined)]
                public UnambiguityCheckResult Unambiguity { get; private set; }

                public enum UnambiguityCheckResult : byte
                {
                    Unambiguous = 0,
                    Ambiguous = 1,
                    Undefined = 2
                }

                [JsonProperty("luToDestTags")]
                public List<int> LuToDestTags { get; private set; }
            }

            public class LSCHit
            {
                [JsonConstructor]
                public LSCHit(RangeInfo range, int hitCount, string target)
                {
                    Range = range;
                    HitCount = hitCount;
                    Target = target;
                }

                [JsonProperty("range")]
                public RangeInfo Range { get; private set; }

                [JsonProperty("hitCount")]
                public int HitCount { get; private set; }

                [JsonProperty("target")]
                public string Target { get; private set; }
            }
        }
    }
}
