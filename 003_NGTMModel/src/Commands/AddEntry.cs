/*
 * Builds the EntryAdd command that asks for one entry to be added to a named translation memory.
 * Every value is set once in the constructor and exposed only through private setters.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class AddEntry  {
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("entry")]
        public Entry EntryToBeAdded { get; private set; }
        [JsonProperty("importMode")]
        public bool? IsImportMode { get; private set; }

        public AddEntry (
            string translationMemoryName,
            Entry entry,
            bool? isImportMode = null
        ){
            CommandName = "EntryAdd" ;
            TranslationMemoryName = translationMemoryName;
            EntryToBeAdded = entry;
            IsImportMode = isImportMode;
        }
    }
}
