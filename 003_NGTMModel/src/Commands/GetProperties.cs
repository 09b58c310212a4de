/*
 * Builds a TMPropsGet command that carries only the translation memory name under the TM key. The
 * matching reply type is GetTMPropertiesResult.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class GetProperties {
        public GetProperties(string translationMemoryName){
            CommandName = "TMPropsGet";
            TranslationMemoryName = translationMemoryName;
        }
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }
    }
}
