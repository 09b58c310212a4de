using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// TM Editor Scope.
    /// </summary>
    public class TMEScope
    {
        #region properties

        /// <summary>
        /// Whether the sort order should be ascending or not.
        /// If Sort Type is Insertion then this will be ignored.
        /// </summary>
        [JsonProperty("ascending")]
        public bool Ascending { get; private set; }

        /// <summary>
        /// The sort type.
        /// If this sort type is insertion then the entries will be in the order in which they
        /// were inserted in and Ascending will be ignored.
        /// </summary>
        [JsonProperty("sortOrder")]
        public TMESortOrder SortOrder { get; private set; }

        /// <summary>
        /// The filter used when displaying entries.
        /// </summary>
        [JsonProperty("filter")]
        public TMEFilter Filter { get; private set; }

        /// <summary>
        /// This property is used when remove duplicates operation is used.
        /// This value determines how the entries marked as duplicates will be treated.
        /// </summary>
        [JsonProperty("duplicateRemovalOptions")]
        public uint DuplicateRemovalOptions { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TMEScope"/> class.
        /// </summary>
        /// <param name="sortOrder">See the <see cref="SortOrder"/> property.</param>
        /// <param name="ascending">see the <see cref="Ascending"/> property.</param>
        /// <param name="filter">filter.</param>
        /// <param name="duplicateRemovalOptions">Duplicate removal options.</param>
        [JsonConstructor]
        public TMEScope(
            TMESortOrder sortOrder,
            bool ascending,
            TMEFilter filter,
            uint duplicateRemovalOptions)
        {
            // Ascending is still stored when SortOrder is insertion, even though the engine
            // ignores it in that case.
            SortOrder = sortOrder;
            Ascending = ascending;
            Filter = filter;
            DuplicateRemovalOptions = duplicateRemovalOptions;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TMEScope"/> class.
        /// This is a copy constructor.
        /// </summary>
        /// <param name="scope">Scope.</param>
        public TMEScope(TMEScope scope)
        {
            // Shallow copy. Filter stays shared with the original scope.
            SortOrder = scope.SortOrder;
            Ascending = scope.Ascending;
            Filter = scope.Filter;
            DuplicateRemovalOptions = scope.DuplicateRemovalOptions;
        }

        #endregion
    }
}
