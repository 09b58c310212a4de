/*
 * Reply to TMPropsGet: the Command envelope plus a TMProperties object describing one translation
 * memory. That object holds the size, database type and version, core properties, directory, two
 * timestamps, editor count, schema state, version and a success flag. Every value is read-only and
 * is filled only by deserialization.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class GetTMPropertiesResult : Command<GetProperties> {
        [JsonProperty("result")]
        public TMProperties Result { get; private set; }
        public GetTMPropertiesResult() : base(null) { }
    }
    public class TMProperties {
        /// <summary>
        /// Here the "name" key holds the translation memory name, whereas in the command classes
        /// the same key carries the command name.
        /// </summary>
        [JsonProperty("name")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("size")]
        public uint TranslationMemorySize { get; private set; }
        [JsonProperty("db")]
        public string DatabaseType { get; private set; }
        [JsonProperty("dbVersion")]
        public string DBVersion { get; private set; }
        [JsonProperty("props")]
        public CoreTMProperties Properties { get; private set; }
        [JsonProperty("directory")]
        public string Directory { get; private set; }
        [JsonProperty("lastModified")]
        public ulong LastModifiedUTC { get; private set; }
        [JsonProperty("lastUsed")]
        public ulong LastUsedUTC { get; private set; }
        [JsonProperty("currentEditorCount")]
        public uint CurrentEditorCount { get; private set; }
        [JsonProperty("dbSchemaState")]
        public DBSchemaState DBSchemaState { get; private set; }
        [JsonProperty("version")]
        public uint Version { get; private set; }
        /// <summary>
        /// This flag arrives inside the result and is separate from any error reported through the
        /// envelope's ErrorObj.
        /// </summary>
        [JsonProperty("success")]
        public bool Success { get; private set; }
    }
}
