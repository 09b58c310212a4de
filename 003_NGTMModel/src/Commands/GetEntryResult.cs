/*
 * Reply to EntryGetByRootID: the elapsed time, the entry as an EntryExtended and a GetResult
 * value, all inside the Command envelope that adds the echoed request and any error.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class GetEntryResult : Command<GetEntry> {
        [JsonProperty("result")]
        public GetEntryCmdResult Result { get; private set; }
        public GetEntryResult() : base(null) { }
    }
    public class GetEntryCmdResult {
        [JsonProperty("elapsed")]
        public double Elapsed { get; private set; }
        [JsonProperty("entry")]
        public EntryExtended Entry { get; private set; }
        [JsonProperty("getResult")]
        public GetResult GetResult { get; private set; }

    }
}
