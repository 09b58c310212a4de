using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Used on a per multi-pick-list type column to determine how the filtering should be performed.
    /// </summary>
    public class MultiPickListFilterCondition : FilterCondition
    {
        #region properties

        /// <summary>
        /// One or more multi pick list choice for the this filter.
        /// </summary>
        [JsonProperty("filteringValues")]
        public List<string> FilteringValues { get; private set; }

        /// <summary>
        /// Filtering operation type.
        /// </summary>
        [JsonProperty("operatorType")]
        public MultiPickListOperatorType OperatorType { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiPickListFilterCondition"/> class.
        /// </summary>
        /// <param name="fieldName">The name of the MetaFilteringData name field.</param>
        /// <param name="filteringValues">The filter multi pick list value.</param>
        /// <param name="operatorType">Operator type.</param>
        public MultiPickListFilterCondition(string fieldName, List<string> filteringValues,
            MultiPickListOperatorType operatorType) : base(FilterMetaType.Multi, fieldName)
        {
            // The list is stored by reference. An empty list is not rejected here.
            FilteringValues = filteringValues;
            OperatorType = operatorType;
        }

        #endregion

        /// <summary>
        /// The numeric order of these members is serialized, so new operators must only be appended
        /// at the end.
        /// </summary>
        public enum MultiPickListOperatorType : byte
        {
            /// <summary>
            /// The meta contains any of the filtering values.
            /// </summary>
            ContainsAny,
            /// <summary>
            /// The meta does not contain any values from the filtering ones.
            /// </summary>
            ContainsNone,
            /// <summary>
            /// The meta contains all of the filtering values.
            /// </summary>
            ContainsAll,
            /// <summary>
            /// The meta does not contains all of the filtering values.
            /// </summary>
            DoesNotContainAll
        }
    }
}
