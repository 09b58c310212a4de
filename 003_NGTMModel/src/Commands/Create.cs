/*
 * Builds a TMCreate command naming the new translation memory, its database and its core
 * properties. The path parameter defaults to null, so callers that omit it leave TMPath null. None
 * of the values can change once the command is constructed.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class Create {
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TMToCreate")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("db")]
        public string Database { get; private set; }
        [JsonProperty("props")]
        public CoreTMProperties Properties { get; private set; }
        [JsonProperty("TMPath")]
        public string TMPath { get; private set; }

        public Create(string translationMemoryName, string database, CoreTMProperties tmProperties, string tmPath = null) {
            CommandName = "TMCreate";
            TranslationMemoryName = translationMemoryName;
            Database = database;
            Properties = tmProperties;
            TMPath = tmPath;
        }
    }
}
