/*
 * Reply to an UpdateEntry request, holding an UpdateResult.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class UpdateEntryResult : Command<UpdateEntry>
    {
        private UpdateEntryResult() : base(null) { }

        [JsonProperty("result")]
        public UpdateResult Result { get; private set; }

        /// <summary>
        /// True for TimeOut (3) and every later AddEntryResultType value; NoChange (2), for
        /// example, gives false. It reads Result, so Result must be set.
        /// </summary>
        [JsonIgnore]
        public bool IsError => (int)Result.ResultType >= 3;
    }
}
