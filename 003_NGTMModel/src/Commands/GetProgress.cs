/*
 * Builds a GetProgress command for one progress id, sent under the same progressID key that
 * LegacyTMImport uses.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class GetProgress {
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("progressID")]
        public string ProgressID { get; private set; }

        public GetProgress(string progressID) {
            CommandName = "GetProgress";
            ProgressID = progressID;
        }
    }
}
