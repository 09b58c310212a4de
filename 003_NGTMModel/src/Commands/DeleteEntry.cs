/*
 * Builds an EntryDel command for one entry of a named translation memory. EntryID goes out as ID
 * with the byRootID flag next to it, so the same numeric field is used whether or not the id is a
 * root id.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class DeleteEntry {
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("ID")]
        public ulong EntryID { get; private set; }
        [JsonProperty("byRootID")]
        public bool ByRootID { get; private set; }

        public DeleteEntry(string translationMemoryName, ulong entryID, bool byRootID) {
            CommandName = "EntryDel";
            TranslationMemoryName = translationMemoryName;
            EntryID = entryID;
            ByRootID = byRootID;
        }
    }
}
