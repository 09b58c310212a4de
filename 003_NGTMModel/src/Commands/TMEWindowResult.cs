/*
 * Reply to a TMEWindow request: a list of results, each giving a scope index, an Entry and a
 * dupClusterHead flag. Its only constructor is private, so no outside code can create it with new.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NGTM.Model.Commands
{
    public class TMEWindowResult : Command<TMEWindow>
    {
        private TMEWindowResult() : base(null) { }

        [JsonProperty("results")]
        public List<Result> Results { get; private set; }

        public class Result
        {
            [JsonProperty("scopeIndex")]
            public int ScopeIndex { get; private set; }

            [JsonProperty("entry")]
            public Entry Entry { get; private set; }

            [JsonProperty("dupClusterHead")]
            public bool DupClusterHead { get; private set; }
        }
    }
}
