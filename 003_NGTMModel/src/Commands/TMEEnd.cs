/*
 * Builds a TMEEnd request with the fixed name TMEEnd, carrying a memory name and a scope handle
 * under the keys TM and scopeHandle.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class TMEEnd
    {
        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("scopeHandle")]
        public string ScopeHandle { get; private set; }

        public TMEEnd(string tmName, string scopeHandle)
        {
            CommandName = "TMEEnd";
            this.TranslationMemoryName = tmName;
            this.ScopeHandle = scopeHandle;
        }
    }
}
