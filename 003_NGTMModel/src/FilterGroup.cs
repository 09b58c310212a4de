using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
	/// <summary>
	/// A set of filters evaluated together. IsFirstApplicable decides whether evaluation stops at
	/// the first satisfied filter or adds up the penalties of all of them.
	/// </summary>
	public class FilterGroup
	{
		#region properties

		/// <summary>
		/// If this property is set to true then once one filter is satisfied the search will be considered satisfied.
		/// Otherwise the penalty of all filters in every group which satisfied the filter will me added and the search
		/// will be considered satisfied after all filters have been checked.
		/// </summary>
        [JsonProperty("firstApplicable")]
        public bool IsFirstApplicable { get; private set; }

        /// <summary>
        /// List of filters.
        /// </summary>
        [JsonProperty("filters")]
        public List<Filter> Filters { get; private set; }
        
        #endregion
        #region constructors

        /// <summary>
		/// Initializes a new instance of the <see cref="FilterGroup"/> class.
		/// </summary>
		/// <param name="isFirstApplicable">If set to <c>true</c> then as soon as one filter is satisfied
        /// then no other filters will not be checked and the search with consider all filters satisfied.
        /// 
        /// If set to <c>false</c> then all filter will be checked and penalty will be added from each of the
        /// satisfied filters and then the search will consider all filters in this group as satisfied.</param>
		/// <param name="filters">List of filters to be checked.</param>
        public FilterGroup(bool isFirstApplicable, List<Filter> filters)
		{
            // The list is kept as given, and filters are evaluated in list order, which matters
            // when IsFirstApplicable is true.
            IsFirstApplicable = isFirstApplicable;
            Filters = filters;
		}

		#endregion
	}
}
