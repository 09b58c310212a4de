/*
 * Builds an EntryUpdate request that sends one Entry for the memory named under TM; the whole
 * entry object is written under the key entry.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class UpdateEntry
    {
        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("entry")]
        public Entry Entry { get; private set; }

        public UpdateEntry(string translationMemoryName, Entry entry)
        {
            CommandName = "EntryUpdate";
            this.TranslationMemoryName = translationMemoryName;
            this.Entry = entry;
        }
    }
}
