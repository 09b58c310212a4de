using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
	/// <summary>
	/// The top-level container for search filtering. Groups are checked in list order.
	/// </summary>
	public class FilterSettings
    {
        #region properties

        /// <summary>
        /// List of all filter groups.
        /// The order in which the filters are checked is the same as
        /// the order in which the filter groups were added.
        /// 
        /// Excluded filters will not be considered when searching a TM,
        /// but will be considered when adding TU to a TM.
        /// </summary>
        [JsonProperty("filterGroups")]
		public List<FilterGroup> FilterGroups { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterSettings"/> class.
        /// </summary>
        /// <param name="filterGroups">Filter groups.</param>
        public FilterSettings(List<FilterGroup> filterGroups)
		{
            // The caller's list is stored by reference and is not copied.
            FilterGroups = filterGroups;
		}

        #endregion
    }
}
