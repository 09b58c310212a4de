using System;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Specifies how to compare a meta data row (typically coming from tmdb.tmeta table).
    /// Specifies how to search in a column given the column name and the value to search for in that column.
    /// 
    /// Used on a per type basis. One filter condition per column per type.
    /// </summary>
    public class FilterCondition
    {
        #region properties

        /// <summary>
        /// Filter Meta Type to enforce type safety.
        /// </summary>
        [JsonProperty("metaType")]
        public FilterMetaType MetaType { get; private set; }

        /// <summary>
        /// The name of the meta column EXACTLY as it's written in the client.
        /// </summary>
        [JsonProperty("fieldName")]
        public string FieldName { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterCondition"/> class.
        /// </summary>
        /// <param name="metaType">Filter Meta Type to enforce type safety.</param>
        /// <param name="fieldName">The name of the meta column EXACTLY as it's written in the client.</param>
        public FilterCondition(FilterMetaType metaType, string fieldName)
        {
            // MetaType is fixed by each subclass constructor, which is how the engine knows which
            // subclass fields to read.
            MetaType = metaType;
            FieldName = fieldName;
        }

        #endregion

        /// <summary>
        /// What sort of meta this condition is applied to.
        /// </summary>
        public enum FilterMetaType : byte
        {
            /// <summary>
            /// Enum members are serialized as numbers, so their order is part of the wire format.
            /// Invalid is the default value 0.
            /// </summary>
            Invalid,
            Text,
            Single,
            Multi,
            Number,
            Date
        }
    }
}
