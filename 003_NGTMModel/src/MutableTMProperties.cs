using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Holds all TM properties that can be changed at a later time after the TM gets created.
    /// </summary>
    public class MutableTMProperties
    {
        #region nested type

        /// <summary>
        /// Context types used.
        /// </summary>
        public enum ContextType : byte
        {
            /// <summary>
            /// These are used both for the immutable creation-time context setting and here. None
            /// is 0.
            /// </summary>
            None,
            Simple,
            Double
        }

        #endregion
        #region properties
        
        /// <summary>
        /// Container for meta datum inside TM.
        /// </summary>
        [JsonProperty("schema")]
        public Dictionary<string, MetaSchemeItem> MetaScheme { get; private set; }

        /// <summary>
        /// Whether the memory if read only or it can be modified.
        /// Set to null if unknown.
        /// </summary>
        [JsonProperty("readOnly")]
        public bool? IsReadOnly { get; private set; }

        /// <summary>
        /// The description of the memory.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; private set; }

        /// <summary>
        /// The id of the client under which the TM was created.
        /// The id is used when adding entries to the TM.
        /// </summary>
        [JsonProperty("clientID")]
        public string ClientID { get; private set; }

        /// <summary>
        /// The id of the project which the memory was created in.
        /// The field is optional.
        /// </summary>
        [JsonProperty("projectID")]
        public string ProjectID { get; private set; }

        /// <summary>
        /// The default domain of the memory.
        /// </summary>
        [JsonProperty("defaultDomain")]
        public string DefaultDomain { get; private set; }

        /// <summary>
        /// The default subject of the memory.
        /// </summary>
        [JsonProperty("defaultSubject")]
        public string DefaultSubject { get; private set; }

        /// <summary>
        /// Whether to store document names or not when adding entries.
        /// </summary>
        [JsonProperty("storeDocumentName")]
        public bool? StoreDocumentName { get; private set; }

        /// <summary>
        /// Whether to store the full paths of documents from where the entries come.
        /// This only makes sense if StoreDocumentName is set to true.
        /// </summary>
        [JsonProperty("storeFullPath")]
        public bool? StoreFullPath { get; private set; }

        #endregion
        #region constructors

        #region 9-argument version

        /// <summary>
        /// Every argument is optional, so a default instance carries all nulls. Null here means
        /// "not set" rather than false or empty.
        /// </summary>
        public MutableTMProperties(
            Dictionary<string, MetaSchemeItem> metaScheme = null,
            bool? isReadOnly = null,
            string description = null,
            string clientID = null,
            string projectID = null,
            string defaultDomain = null,
            string defaultSubject = null,
            bool? storeDocumentName = null,
            bool? storeFullPath = null)
        {
            MetaScheme = metaScheme;
            IsReadOnly = isReadOnly;
            Description = description;
            ClientID = clientID;
            ProjectID = projectID;
            DefaultDomain = defaultDomain;
            DefaultSubject = defaultSubject;
            StoreDocumentName = storeDocumentName;
            StoreFullPath = storeFullPath;
        }

        #endregion

        #endregion
    }
}
