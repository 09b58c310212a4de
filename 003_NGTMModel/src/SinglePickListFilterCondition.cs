using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// A single-pick-list condition. A meta matches when its one choice is, or is not, among
    /// FilteringValues.
    /// </summary>
    public class SinglePickListFilterCondition : FilterCondition
    {
        #region properties

        /// <summary>
        /// List of all filtering pick list values.
        /// This will just be a single item.
        /// </summary>
        [JsonProperty("filteringValues")]
        public List<string> FilteringValues { get; private set; }

        /// <summary>
        /// Filter operator type.
        /// </summary>
        [JsonProperty("operatorType")]
        public SinglePickListOperatorType OperatorType { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SinglePickListFilterCondition"/> class.
        /// </summary>
        /// <param name="fieldName">The name of the MetaFilteringData name field.</param>
        /// <param name="filteringValues">The list of all filtering pick list values.</param>
        /// <param name="operatorType">Operator type.</param>
        public SinglePickListFilterCondition(string fieldName, List<string> filteringValues,
            SinglePickListOperatorType operatorType) : base(FilterMetaType.Single, fieldName)
        {
            // Nothing here enforces the single-item note on FilteringValues; the list is stored as
            // passed.
            FilteringValues = filteringValues;
            OperatorType = operatorType;
        }

        #endregion

        /// <summary>
        /// Any is 0 and None is 1 on the wire.
        /// </summary>
        public enum SinglePickListOperatorType : byte
        {
            /// <summary>
            /// The meta's SinglePickList value is one of the filtering ones.
            /// </summary>
            Any,
            /// <summary>
            /// The meta's SinglePickList is none of the filtering ones.
            /// </summary>
            None
        }
    }
}
