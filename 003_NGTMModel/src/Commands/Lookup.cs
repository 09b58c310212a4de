/*
 * Builds the request for a lookup against one named translation memory: a fixed command name, the
 * memory name, a list of queries and optional settings, each written under the JSON name in its
 * attribute. Each Query pairs a segment with three context strings: preceding, following and
 * double.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NGTM.Model.Commands
{
    public class Lookup
    {
        public Lookup(string translationMemoryName, List<Query> queries, TMSettings settings = null)
        {
            CommandName = "Lookup";
            this.TranslationMemoryName = translationMemoryName;
            this.Queries = queries;
            Settings = settings;
        }

        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("queries")]
        public List<Query> Queries { get; private set; }

        [JsonProperty("TMSettings")]
        public TMSettings Settings { get; private set; }

        public class Query
        {
            /// <summary>
            /// The constructor maps its arguments in order: pContext to PreviousSegmentContext,
            /// nContext to FollowingSegmentContext and dContext to DoubleContext.
            /// </summary>
            public Query(Segment segment, string pContext, string nContext, string dContext)
            {
                Segment = segment;
                PreviousSegmentContext = pContext;
                FollowingSegmentContext = nContext;
                DoubleContext = dContext;
            }

            [JsonProperty("segment")]
            public Segment Segment { get; private set; }

            [JsonProperty("pContext")]
            public string PreviousSegmentContext { get; private set; }

            [JsonProperty("nContext")]
            public string FollowingSegmentContext { get; private set; }

            [JsonProperty("dContext")]
            public string DoubleContext { get; private set; }
        }
    }
}
