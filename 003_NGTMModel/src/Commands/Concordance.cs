/*
 * Models a Concordance search request and the pieces of its reply. The request carries the search
 * terms, match options, a hit limit, filters, a sort order and optional translation scoring
 * settings. ConcordanceResult pairs the echoed request with a list of ConcordanceItem hits. Each
 * hit holds an entry, its text ranges and its scored translation ranges, each range given as a
 * start and a length. Every type here is a plain Json.NET data holder with no logic of its own.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NGTM.Model.Commands {
    public class Concordance {
        /// <summary>
        /// Json.NET uses this constructor when deserializing. CommandName is always set to
        /// Concordance here, and scopeHandle and transSettings are optional and stay null when
        /// omitted.
        /// </summary>
        [JsonConstructor]
        public Concordance (
            string translationMemoryName,
            List<string> searchFor,
            bool targetSearch,
            bool caseSensitive,
            bool numericEquivalence,
            int limit,
            List<string> hitFilters,
            SortParams hitSortParams,
            ConcTransSettings transSettings = null,
            string scopeHandle = null

        ) {
            CommandName = "Concordance";
            TranslationMemoryName = translationMemoryName;
            ScopeHandle = scopeHandle;
            SearchFor = searchFor;
            TargetSearch = targetSearch;
            CaseSensitive = caseSensitive;
            NumericEquivalence = numericEquivalence;
            Limit = limit;
            HitSortParams = hitSortParams;
            HitFilters = hitFilters;
            TransSettings = transSettings;

        }
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("scopeHandle")]
        public string ScopeHandle { get; private set; }
        [JsonProperty("searchFor")]
        public List<string> SearchFor { get; private set; }
        [JsonProperty("targetSearch")]
        public bool TargetSearch { get; private set; }
        /// <summary>
        /// From CaseSensitive through HitSortParams the setters are public, so a request that is
        /// already built can be adjusted before it is sent. The name, TM, scope handle, search
        /// terms, target flag and TransSettings cannot be changed.
        /// </summary>
        [JsonProperty("caseSensitive")]
        public bool CaseSensitive { get; set; }
        [JsonProperty("numericEquivalence")]
        public bool NumericEquivalence { get; set; }
        [JsonProperty("limit")]
        public int Limit { get; set; }
        [JsonProperty("hitFilters")]
        public List<string> HitFilters { get; set; }
        [JsonProperty("hitSortParams")]
        public SortParams HitSortParams { get; set; }
        [JsonProperty("transSettings")]
        public ConcTransSettings TransSettings { get; private set; }
    }
    /// <summary>
    /// Translation scoring options, sent under transSettings when a caller supplies them.
    /// </summary>
    public class ConcTransSettings {
        [JsonProperty("absScoreLimit")]
        public byte AbsScoreLimit { get; set; }
        [JsonProperty("relScoreLimit")]
        public byte RelScoreLimit { get; set; }
        [JsonProperty("topScoreCount")]
        public ushort TopScoreCount { get; set; }

        /// <summary>
        /// Defaults are 0 for both score limits and 1000 for TopScoreCount. The limits are bytes,
        /// so they range from 0 to 255, and TopScoreCount is a ushort, so it can be at most 65535.
        /// </summary>
        public ConcTransSettings () {
            AbsScoreLimit = 0;
            RelScoreLimit = 0;
            TopScoreCount = 1000;
        }
    }

    public class RangeInfo {
        [JsonConstructor]
        public RangeInfo (int start, int length) {
            Start = start;
            Length = length;
        }

        [JsonProperty("start")]
        public int Start { get; set; }

        [JsonProperty("length")]
        public int Length { get; set; }
    }

    /// <summary>
    /// Like RangeInfo, it holds a start and a length, with a score added.
    /// </summary>
    public class TransRangeInfo {
        [JsonConstructor]
        public TransRangeInfo (int start, int length, double score) {
            Start = start;
            Length = length;
            Score = score;
        }

        [JsonProperty("start")]
        public int Start { get; set; }

        [JsonProperty("length")]
        public int Length { get; set; }

        [JsonProperty("score")]
        public double Score { get; set; }
    }

    public class ConcordanceItem {
        [JsonConstructor]
        public ConcordanceItem(Entry entry, List<RangeInfo> textRanges, List<TransRangeInfo> transRanges) {
            EntryHit = entry;
            TextRanges = textRanges;
            TransRanges = transRanges;
        }

        [JsonProperty("txtRanges")]
        public List<RangeInfo> TextRanges { get; set; }

        [JsonProperty("transRanges")]
        public List<TransRangeInfo> TransRanges { get; set; }

        [JsonProperty("entry")]
        public Entry EntryHit { get; set; }
    }

    public class TranslationItem {
        [JsonProperty("score")]
        public double Score { get; set; }
        [JsonProperty("expression")]
        public string Expression { get; set; }
    }

    /// <summary>
    /// Type is a public field rather than a property, but its JsonProperty attribute still maps it
    /// to "type".
    /// </summary>
    public class ConcordanceError {
        [JsonProperty("type")]
        public ErrorTypes Type;
        [JsonProperty("queryPart")]
        public string QueryPart { get; set; }
    }
}
