/*
 * Models the reply to a TMECommit request, whose result object holds one modified flag. Both the
 * private parameterless constructor and the public one taking a ResultType pass null to the base
 * Command<TMECommit>.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class TMECommitResult : Command<TMECommit>
    {
        private TMECommitResult() : base(null) { }


        [JsonProperty("result")]
        public ResultType Result { get; private set; }

        public TMECommitResult(ResultType result) : base(null)
        {
            this.Result = result;
        }

        public class ResultType
        {
            [JsonProperty("modified")]
            public bool Modified { get; private set; }

            public ResultType(bool modified)
            {
                Modified = modified;
            }
        }
    }
}
