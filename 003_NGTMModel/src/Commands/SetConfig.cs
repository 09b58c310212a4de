/*
 * Builds a SetConfig request whose only argument is written under the JSON key TMsLocation, not
 * under a key named after NGTMPath.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class SetConfig
    {
        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TMsLocation")]
        public string NGTMPath { get; private set; }

        public SetConfig(string ngtmPath)
        {
            CommandName = "SetConfig";
            NGTMPath = ngtmPath;
        }
    }
}
