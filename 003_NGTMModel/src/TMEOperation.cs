using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Represents a one-on-one opeation when editing the TM.
    /// </summary>
    public class TMEOperation
    {
        #region nested type

        /// <summary>
        /// Operation type
        /// </summary>
        public enum TMEOperationTypes
        {
            /// <summary>
            /// Serialized as int values in this order, so inserting a member would renumber all the
            /// ones after it.
            /// </summary>
            New,
            Delete,
            Modify,
            Replace,
            TagRemove,
            MetaChange
        }

        /// <summary>
        /// Operation type
        /// </summary>
        public enum TagRemoveTypes
        {
            All,
            Inline,
            RentaZo,
            Individual
        }

        /// <summary>
        /// Operation type
        /// </summary>
        public enum ReplaceAllTypes
        {
            Target,
            Source,
            Both
        }

        #endregion
        #region constructors


        /// <summary>
        /// Initializes a new instance of the <see cref="TMEOperation"/> class.
        /// </summary>
        public TMEOperation()
        {
        }

        #region 1 to 3-argument versions

        /// <summary>
        /// Initializes a new instance of the <see cref="TMEOperation"/> class.
        /// Used for Delete.
        /// </summary>
        /// <param name="operationScope">Operation scope.</param>
        public TMEOperation(OperationScope operationScope)
        {
            // This overload always produces Delete. All other payload fields keep their defaults.
            Type = TMEOperationTypes.Delete;
            OperationScope = operationScope;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TMEOperation"/> class.
        /// Used for New and Modify.
        /// </summary>
        /// <param name="operationScope">Operation scope.</param>
        /// <param name="entry">Entry.</param>
        public TMEOperation(OperationScope operationScope, Entry entry)
        {
            // Whether the operation is New or Modify is inferred from the entry: having a RootID
            // means Modify. This throws a NullReferenceException if entry is null.
            Type = entry.RootID.HasValue ? TMEOperationTypes.Modify : TMEOperationTypes.New;
            OperationScope = operationScope;
            Entry = entry;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TMEOperation"/> class.
        /// Used for Tag Remove.
        /// </summary>
        /// <param name="operationScope">Operation scope.</param>
        /// <param name="tagRemoveType">TagRemoveTypes.</param>
        /// <param name="tagToRemove">Tag to remove.</param>
        public TMEOperation(OperationScope operationScope, TagRemoveTypes tagRemoveType, string tagToRemove = "")
        {
            // TagToRemove defaults to an empty string rather than null when the tag remove type is
            // not Individual.
            Type = TMEOperationTypes.TagRemove;
            OperationScope = operationScope;
            TagRemoveType = tagRemoveType;
            TagToRemove = tagToRemove;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TMEOperation"/> class.
        /// Used for Meta Change.
        /// </summary>
        /// <param name="operationScope">Operation scope.</param>
        /// <param name="metas">Metas.</param>
        public TMEOperation(OperationScope operationScope, Dictionary<string, MetaItem> metas)
        {
            // This overload always produces MetaChange with the given dictionary, stored by
            // reference.
            Type = TMEOperationTypes.MetaChange;
            OperationScope = operationScope;
            Metas = metas;
        }

        #endregion

        #region 6-argument version

        /// <summary>
        /// Initializes a new instance of the <see cref="TMEOperation"/> class.
        /// Used for replace.
        /// </summary>
        /// <param name="operationScope">Operation scope.</param>
        /// <param name="placeToSearch">Place to search.</param>
        /// <param name="oldText">Old text.</param>
        /// <param name="newText">New text.</param>
        /// <param name="caseSensitive">If set to <c>true</c> case sensitive.</param>
        /// <param name="onlyWholeWords">If set to <c>true</c> only whole words.</param>
        public TMEOperation(OperationScope operationScope,
            ReplaceAllTypes placeToSearch,
            string oldText,
            string newText,
            bool caseSensitive,
            bool onlyWholeWords)
        {
            // For the Replace operation only these fields are set. Entry, Metas and the tag fields
            // keep their defaults but are still serialized.
            Type = TMEOperationTypes.Replace;
            OperationScope = operationScope;
            PlaceToSearch = placeToSearch;
            OldText = oldText;
            NewText = newText;
            CaseSensitive = caseSensitive;
            OnlyWholeWords = onlyWholeWords;
        }

        #endregion

        #endregion
        #region properties

        /// <summary>
        /// Operaton type.
        /// </summary>
        [JsonProperty("type")]
        public TMEOperationTypes Type { get; private set; }

        /// <summary>
        /// Operation scope.
        /// </summary>
        [JsonProperty("scope")]
        public OperationScope OperationScope { get; private set; }

        /// <summary>
        /// The entry, used only in the case of New or Modify.
        /// </summary>
        [JsonProperty("entry")]
        public Entry Entry { get; private set; }

        /// <summary>
        /// Used only with the tag remove operation.
        /// </summary>
        [JsonProperty("tagRemoveType")]
        public TagRemoveTypes TagRemoveType { get; private set; }

        /// <summary>
        /// Used only with the tag remove operation.
        /// </summary>
        [JsonProperty("tagToRemove")]
        public string TagToRemove { get; private set; }

        /// <summary>
        /// Meta item of this operation.
        /// </summary>
        [JsonProperty("metas")]
        public Dictionary<string, MetaItem> Metas { get; private set; }

        /// <summary>
        /// Used only in the replace operation.
        /// </summary>
        [JsonProperty("placeToSearch")]
        public ReplaceAllTypes PlaceToSearch { get; private set; }

        /// <summary>
        /// Used only in the replace operation.
        /// </summary>
        [JsonProperty("oldText")]
        public string OldText { get; private set; }

        /// <summary>
        /// Used only in the replace operation.
        /// </summary>
        [JsonProperty("newText")]
        public string NewText { get; private set; }

        /// <summary>
        /// Used only in the replace operation.
        /// </summary>
        [JsonProperty("caseSensitive")]
        public bool CaseSensitive { get; private set; }

        /// <summary>
        /// Used only in the replace operation.
        /// </summary>
        [JsonProperty("onlyWholeWords")]
        public bool OnlyWholeWords { get; private set; }
        
        #endregion
    }
}
