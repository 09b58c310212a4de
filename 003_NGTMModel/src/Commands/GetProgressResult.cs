/*
 * Reply to GetProgress. Its only payload is an int read from the bp key into PartsPer10000, and
 * any error arrives in the Command envelope.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class GetProgressResult : Command<GetProgress> {
        public GetProgressResult() : base(null) { }
        [JsonProperty("result")]
        public ResultObject ProgressResult { get; private set; }

        public class ResultObject {
            [JsonProperty("bp")]
            public int PartsPer10000 { get; private set; }
        }
    }
}
