/*
 * Builds a TMDetach command that carries only the translation memory name, sent under TMToDetach,
 * with a fixed command name.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class Detach {
        public Detach(string translationMemoryName) {
            CommandName = "TMDetach";
            TranslationMemoryName = translationMemoryName;
        }
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TMToDetach")]
        public string TranslationMemoryName { get; private set; }
    }
}
