/*
 * Reply to a TMEStart request: the result object carries one unsigned size value, read from the
 * JSON key size and set through the constructor.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class TMEStartResult : Command<TMEStart>
    {
        [JsonProperty("result")]
        public ResultType Result { get; private set; }

        public TMEStartResult(ResultType result) : base(null)
        {
            this.Result = result;
        }

        public class ResultType
        {
            [JsonProperty("size")]
            public uint Size { get; private set; }

            public ResultType(uint size)
            {
                Size = size;
            }
        }
    }
}
