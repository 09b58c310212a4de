using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Filter used in the Translation Memory Editor
    /// </summary>
    public class TMEFilter
    {
        #region properties

        /// <summary>
        /// Source words.
        /// </summary>
        [JsonProperty("sourceWords")]
        public string[] SourceWords { get; private set; }

        /// <summary>
        /// Target words.
        /// </summary>
        [JsonProperty("targetWords")]
        public string[] TargetWords { get; private set; }

        /// <summary>
        /// Whether to filter case sensitively or not.
        /// </summary>
        [JsonProperty("filterCaseSensitive")]
        public bool FilterCaseSensitive { get; private set; }

        /// <summary>
        /// Modified after (unix time).
        /// </summary>
        [JsonProperty("modifiedAfter")]
        public long ModifiedAfter { get; private set; }

        /// <summary>
        /// Modified before (unix time).
        /// </summary>
        [JsonProperty("modifiedBefore")]
        public long ModifiedBefore { get; private set; }

        /// <summary>
        /// Filter tags. See the BillingTMStatus enum.
        /// </summary>
        [JsonProperty("filterTags")]
        public int FilterTags { get; private set; }

        /// <summary>
        /// Excluded roles.
        /// </summary>
        [JsonProperty("excludedRoles")]
        public Roles[] ExcludedRoles { get; private set; }
        
        /// <summary>
        /// Any other meta.
        /// </summary>
        [JsonProperty("metaFilter")]
        public Filter MetaFilter { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TMEFilter"/> class.
        /// </summary>
        /// <param name="sourceWords">Source words.</param>
        /// <param name="targetWords">Target words.</param>
        /// <param name="filterCaseSensitive">If set to <c>true</c> filter case sensitive.</param>
        /// <param name="modifiedAfter">Modified after.</param>
        /// <param name="modifiedBefore">Modified before.</param>
        /// <param name="filterTags">Filter tags.</param>
        /// <param name="excludedRoles">Excluded roles.</param>
        /// <param name="metaFilter">Meta filter.</param>
        [JsonConstructor]
        public TMEFilter(
                string[] sourceWords,
                string[] targetWords,
                bool filterCaseSensitive,
                long modifiedAfter,
                long modifiedBefore,
                int filterTags,
                Roles[] excludedRoles,
                Filter metaFilter)
        {
            // The arrays and MetaFilter are stored by reference without being copied.
            SourceWords = sourceWords;
            TargetWords = targetWords;
            FilterCaseSensitive = filterCaseSensitive;
            // Both bounds are unix times as signed longs. Their order is not validated here.
            ModifiedAfter = modifiedAfter;
            ModifiedBefore = modifiedBefore;
            FilterTags = filterTags;
            ExcludedRoles = excludedRoles;
            MetaFilter = metaFilter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TMEFilter"/> class.
        /// This is a copy constructor.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public TMEFilter(TMEFilter filter)
        {
            // Shallow copy. The word arrays, role array and MetaFilter remain shared with the
            // source filter.
            SourceWords = filter.SourceWords;
            TargetWords = filter.TargetWords;
            FilterCaseSensitive = filter.FilterCaseSensitive;
            ModifiedAfter = filter.ModifiedAfter;
            ModifiedBefore = filter.ModifiedBefore;
            FilterTags = filter.FilterTags;
            ExcludedRoles = filter.ExcludedRoles;
            MetaFilter = filter.MetaFilter;
        }

        #endregion
    }
}
