/*
 * Holds the outcome of an entry update: elapsed time, the AddEntryResultType read from resultN
 * with its text from resultS, and a legacy code.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class UpdateResult
    {
        [JsonProperty("elapsed")]
        public float ElapsedTime { get; private set; }

        [JsonProperty("resultN")]
        public AddEntryResultType ResultType { get; private set; }

        [JsonProperty("resultS")]
        public string ResultTypeString { get; private set; }

        [JsonProperty("legacyCode")]
        public int LegacyCode { get; private set; }
    }
}
