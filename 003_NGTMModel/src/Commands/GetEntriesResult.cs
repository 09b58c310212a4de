/*
 * Reply to EntryGet: Result holds the elapsed time and a list of EntryExtended, each built through
 * that type's JSON constructor. The echoed request and any error come from Command.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NGTM.Model.Commands {
    public class GetEntriesResult : Command<GetEntries> {
        [JsonProperty("result")]
        public GetEntriesCmdResult Result { get; private set; }
        public GetEntriesResult () : base (null){ }
    }
    public class GetEntriesCmdResult {
        [JsonProperty("elapsed")]
        public double Ellapsed { get; private set; }
        [JsonProperty("entries")]
        public List<EntryExtended> Entries { get; private set; }
    }
}
