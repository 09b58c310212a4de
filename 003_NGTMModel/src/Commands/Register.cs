/*
 * Builds a TMRegister request that gives a memory name, a path and an optional database string,
 * written under the JSON keys TMToRegister, TMPath and db. The database stays null when the caller
 * omits it.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class Register
    {
        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TMToRegister")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("TMPath")]
        public string TMPath { get; private set; }

        [JsonProperty("db")]
        public string Database { get; private set; }

        public Register(string tmName, string tmPath, string db = null)
        {
            CommandName = "TMRegister";
            TranslationMemoryName = tmName;
            TMPath = tmPath;
            Database = db;
        }
    }
}
