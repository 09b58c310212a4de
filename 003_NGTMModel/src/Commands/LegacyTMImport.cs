/*
 * Builds a TMImport command naming the target translation memory, a path and a progress id. The
 * progress id is sent under progressID, the same key GetProgress uses, and the command name is
 * fixed.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class LegacyTMImport {
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("progressID")]
        public string ProgressId { get; private set; }
        [JsonProperty("path")]
        public string PathToEntriesMtx { get; private set; }

        public LegacyTMImport (string tmName, string progressId, string path) {
            CommandName = "TMImport";
            TranslationMemoryName = tmName;
            ProgressId = progressId;
            PathToEntriesMtx = path;
        }

    }
}
