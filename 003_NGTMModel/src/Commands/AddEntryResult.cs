/*
 * Holds the reply to an EntryAdd command. The echoed request and any error come from Command, and
 * AddResult carries the elapsed time, the ids and the result code as both a number and text.
 */
using Newtonsoft.Json;
namespace NGTM.Model.Commands {
    public class AddEntryResult : Command<AddEntry> {
        private AddEntryResult (): base (null) {}
        [JsonProperty("result")]
        public AddResult Result { get; private set; }
        /// <summary>
        /// Numeric codes of 3 and above count as errors, so 0 to 2 do not. Result must already be
        /// set, because reading ResultType through a null Result throws.
        /// </summary>
        [JsonIgnore]
        public bool IsError => (int)Result.ResultType >= 3;
    }
    public class AddResult {
        [JsonProperty("elapsed")]
        public float ElapsedTime { get; private set; }
        [JsonProperty("ID")]
        public ulong Id { get; private set; }
        [JsonProperty("rootId")]
        public ulong RootId { get; private set; }
        [JsonProperty("resultN")]
        public AddEntryResultType ResultType { get; private set; }
        [JsonProperty("resultS")]
        public string ResultTypeString { get; private set; }
        /// <summary>
        /// With DefaultValueHandling.Ignore, a LegacyCode of 0 is left out when this object is
        /// serialized.
        /// </summary>
        [JsonProperty("legacyCode", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int LegacyCode { get; private set; }    }
}
