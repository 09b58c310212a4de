/*
 * Builds a TMEStart request from a memory name, a scope handle and a TMEScope, written under TM,
 * scopeHandle and scope. The same handle key appears in the TMEWindow, TMECommit and TMEEnd
 * requests.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class TMEStart
    {
        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("scopeHandle")]
        public string ScopeHandle { get; private set; }

        [JsonProperty("scope")]
        public TMEScope Scope { get; private set; }

        public TMEStart(string tmName, string scopeHandle, TMEScope scope)
        {
            CommandName = "TMEStart";
            this.TranslationMemoryName = tmName;
            this.ScopeHandle = scopeHandle;
            this.Scope = scope;
        }
    }
}
