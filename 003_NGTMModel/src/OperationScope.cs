using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Identifies which entries an editor operation applies to, either as an index list or as
    /// bitset positions, depending on Type.
    /// </summary>
    public class OperationScope
    {
        #region nested type

        /// <summary>
        /// Serialized as int values. Inclusive (0) is the default for both parameterised
        /// constructors.
        /// </summary>
        public enum OperationScopeTypes
        {
            Inclusive,
            Exclusive,
            BitSet
        }

        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationScope"/> class.
        /// </summary>
        public OperationScope()
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OperationScope"/> class.
        /// </summary>
        /// <param name="scopeIndex">The only index position in this scope.</param>
        /// <param name="type">Scope type.</param>
        public OperationScope(int scopeIndex, OperationScopeTypes type = OperationScopeTypes.Inclusive)
        {
            // Wraps a single index into a one-element list, so consumers always read List.
            List = new List<int>() { scopeIndex };
            Type = type;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OperationScope"/> class.
        /// </summary>
        /// <param name="scopeIndexList">If Type is Inclusive or Exclusive then a list of index positions in the SQLite DB.</param>
        /// <param name="type">Scope type.</param>
        public OperationScope(List<int> scopeIndexList, OperationScopeTypes type = OperationScopeTypes.Inclusive)
        {
            // The list is stored by reference and may be null or empty.
            List = scopeIndexList;
            Type = type;
        }


        #endregion
        #region properties

        /// <summary>
        /// Scope Type.
        /// </summary>
        [JsonProperty("type")]
        public OperationScopeTypes Type { get; private set; }

        /// <summary>
        /// If Type is Bitset then the index positions in that bitset.
        /// If Type is Inclusive or Exclusive then a list of index positions in the SQLite DB.
        /// </summary>
        [JsonProperty("list")]
        public List<int> List { get; private set; }

        #endregion
    }
}
