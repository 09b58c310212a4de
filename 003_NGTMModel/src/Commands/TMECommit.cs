/*
 * Builds a TMECommit request that names a memory and a scope handle and carries a list of
 * TMEOperation items under operations. The TMEStart, TMEWindow and TMEEnd requests carry the same
 * two keys, TM and scopeHandle.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NGTM.Model.Commands
{
    public class TMECommit
    {
        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("scopeHandle")]
        public string ScopeHandle { get; private set; }

        [JsonProperty("operations")]
        public List<TMEOperation> Operations { get; private set; }

        public TMECommit(string tmName, string scopeHandle, List<TMEOperation> operations)
        {
            CommandName = "TMECommit";
            this.TranslationMemoryName = tmName;
            this.ScopeHandle = scopeHandle;
            this.Operations = operations;
        }
    }
}
