/*
 * Builds a TMDelete command that carries only the translation memory name, sent under TMToDelete,
 * with a fixed command name.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class DeleteTM {
        public DeleteTM(string translationMemoryName) {
            CommandName = "TMDelete";
            TranslationMemoryName = translationMemoryName;
        }
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TMToDelete")]
        public string TranslationMemoryName { get; private set; }
    }
}
