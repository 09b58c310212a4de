/*
 * Describes the reply to a List command as classes mapped to JSON with Json.NET attributes: a
 * count plus a list of elements, one per translation memory. Each element carries the memory's
 * name, state, use count, last touch value, database type and version, location, context type,
 * deletion mark and generated properties. Every property has a private setter, so outside code can
 * only read them; Json.NET fills them through the JSON names given in the attributes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NGTM.Model.Commands
{
    public class ListResult : Command<List>
    {
        /// <summary>
        /// Passes null to the base Command&lt;List&gt;; this public parameterless constructor lets
        /// Json.NET create the object before it sets the properties.
        /// </summary>
        public ListResult() : base(null) { }

        [JsonProperty("result")]
        public ResultObject Result { get; private set; }

        public class ResultObject
        {
            [JsonProperty("count")]
            public ulong Count { get; private set; }

            [JsonProperty("list")]
            public List<ResultElement> List { get; private set; }

            public class ResultElement
            {
                [JsonProperty("name")]
                public string Name { get; private set; }

                [JsonProperty("state")]
                public TMState State { get; private set; }

                /// <summary>
                /// Maps the JSON field useCount, not a field named after the property.
                /// </summary>
                [JsonProperty("useCount")]
                public int RefCount { get; private set; }

                [JsonProperty("lastTouch")]
                public long LastTouch { get; private set; }

                [JsonProperty("db")]
                public string DbType { get; private set; }

                [JsonProperty("dbVersion")]
                public string DBVersion { get; private set; }

                [JsonProperty("location")]
                public string Location { get; private set; }

                [JsonProperty("useContext")]
                public ContextType UseContext { get; private set; }

                [JsonProperty("marked_to_delete")]
                public bool IsMarkedToDelete { get; private set; }

                [JsonProperty("generatedProps")]
                public GeneratedTMProperties GeneratedProperties { get; private set; }
            }
        }
    }
}
