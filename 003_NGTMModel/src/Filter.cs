using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Filter used when searching.
    /// Can contain multiple filter conditions for multiple columns but each column can appear only once.
    /// </summary>
	public class Filter
    {
        #region properties

        /// <summary>
        /// If a TU satisfies this filter how much will it's penalty be increased.
        /// This will be applied only once no matter how many conditions get satisfied from this filter.
        /// </summary>
        [JsonProperty("penalty")]
		public uint Penalty { get; private set; }

        /// <summary>
        /// Filter type.
        /// Either a soft or a strict filter.
        /// Only a DB with a strict filter can be modified as a result of this filter being applied.
        /// </summary>
        [JsonProperty("type")]
        public FilterType Type { get; private set; }

        /// <summary>
        /// List of all filter conditions.
        /// This will be null if this filter is used when creating a new memory.
        /// </summary>
        [JsonProperty("filterConditions")]
		public List<FilterCondition> Conditions { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Filter"/> class.
        /// </summary>
        /// <param name="penalty">Penalty.</param>
        /// <param name="type">Type.</param>
        /// <param name="conditions">Conditions.</param>
		public Filter(uint penalty, FilterType type, List<FilterCondition> conditions) {
			// Conditions is stored as given and may be null, since the property comment notes it
			// is null when this filter is used to create a memory.
			Penalty = penalty;
            Type = type;
			Conditions = conditions;
		}

        #endregion

        /// <summary>
        /// Filter type used to search in a TM.
        /// </summary>
        public enum FilterType : byte
        {
            /// <summary>
            /// Soft filter for searching and adding to a memory does NOT perform any data manipulation.
            /// 
            /// The penalty for satisfying the filter conditions will be increased once per filter match
            /// In case of adding ot the memory the penalty increase will be ignored and the operation
            /// will be performed as if there was no filter.
            /// </summary>
            Soft,
            /// <summary>
            /// Strict filter for searching and adding to a memory does perform data manipulation.
            /// 
            /// The filter does NOT manipulate the data when searching.
            /// 
            /// The filter does manipulate data as follows:
            /// In case of adding a TU to a memory having TU that matches both source and target
            /// but the meta data does not match then the meta data of the TU that is being added and
            /// the one that already is in the memory will be merged and all conflicts will be resolved
            /// by using the newly added data.
            /// 
            /// In case of coping all TUs perfectly a penalty(a specified one in the filter) will be added to the newly
            /// added TU. The penalty will only be added once no matter how many conditions got satisfied by this entry.
            /// </summary>
            Strict
        }
    }
}
