/*
 * Reply to EntryDel: the elapsed time and a result code, given both as a raw int (resultN) and as
 * text (resultS). Unlike in AddResult, the code here is not mapped to an enum.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class DeleteEntryResult : Command<DeleteEntry> {
        private DeleteEntryResult() : base (null) { }
        [JsonProperty("result")]
        public Result DeleteResult { get; private set; }

        public class Result {
            [JsonProperty("elapsed")]
            public double Elapsed { get; private set; }
            [JsonProperty("resultN")]
            public int ResultN { get; private set; }
            [JsonProperty("resultS")]
            public string ResultS { get; private set; }
        }
    }
}
