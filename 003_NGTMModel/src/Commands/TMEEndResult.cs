/*
 * Reply to a TMEEnd request. Its ResultType has no members, so the result object carries no data.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class TMEEndResult : Command<TMEEnd>
    {
        [JsonProperty("result")]
        public ResultType Result { get; private set; }

        public TMEEndResult(ResultType result) : base(null)
        {
            this.Result = result;
        }

        public class ResultType
        {
        }
    }
}
