/*
 * Builds a TMOpen request that names the translation memory to open under the JSON key TMToOpen.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class Open
    {
        public Open(string translationMemoryName)
        {
            CommandName = "TMOpen";
            this.TranslationMemoryName = translationMemoryName;
        }

        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TMToOpen")]
        public string TranslationMemoryName { get; private set; }
    }
}
