/*
 * Builds a TMList command. When called with no arguments, Pattern is null and UseRegex is false,
 * and they are sent under pattern and useRegex.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class List {
        public List(string pattern = null, bool useRegex = false) {
            CommandName = "TMList";
            Pattern = pattern;
            UseRegex = useRegex;
        }

        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("pattern")]
        public string Pattern { get; private set; }
        [JsonProperty("useRegex")]
        public bool UseRegex { get; private set; }
    }
}
