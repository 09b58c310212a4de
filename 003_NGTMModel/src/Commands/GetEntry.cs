/*
 * Builds an EntryGetByRootID command for a single entry, identified by the translation memory name
 * and a root id. The command name is fixed, and the values cannot change after construction.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class GetEntry {
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("rootID")]
        public ulong RootID { get; private set; }

        public GetEntry(string translationMemoryName, ulong rootID) {
            CommandName = "EntryGetByRootID";
            TranslationMemoryName = translationMemoryName;
            RootID = rootID;
        }
    }
}
