/*
 * Sort order for concordance hits, made of a column, a meta field, a first/last choice and a
 * direction. Each enum is written and read by its member name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NGTM.Model.Commands {
    /// <summary>
    /// Because this is a struct, reading Concordance.HitSortParams returns a copy, so setting a
    /// single member through that property does not compile. Assign a whole new SortParams value
    /// instead.
    /// </summary>
    public struct SortParams {
        [JsonConstructor]
        public SortParams(ColumnField column, MetaField meta, FirstLastField firstLast, bool ascending) {
            Column = column;
            Meta = meta;
            FirstLast = firstLast;
            Ascending = ascending;
        }

        [JsonProperty("column")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ColumnField Column { get; set; }

        [JsonProperty("meta")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MetaField Meta { get; set; }

        [JsonProperty("firstLast")]
        [JsonConverter(typeof(StringEnumConverter))]
        public FirstLastField FirstLast { get; set; }

        [JsonProperty("ascending")]
        public bool Ascending { get; set; }
    }
}
