/*
 * Reply to a Concordance command: the total hit count, the returned hits, any errors tied to parts
 * of the query and the translation items. The echoed request and any error come from Command.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NGTM.Model.Commands {
    public class ConcordanceResult : Command<Concordance> {
        public ConcordanceResult () : base (null) { }
        [JsonProperty("totalResultsNum")]
        public ulong TotalResultsNum { get; set; }
        [JsonProperty("result")]
        public List<ConcordanceItem > Result { get; set; }
        [JsonProperty("errors")]
        public List<ConcordanceError> Errors;
        [JsonProperty("transResult")]
        public List<TranslationItem> TransResult { get; set; }
    }
}
