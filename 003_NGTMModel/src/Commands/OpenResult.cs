/*
 * Models the reply to an Open request. The result object carries the memory's state both as a
 * TMState value and as a string, a flag for whether it is opened, and the database schema state.
 * Values are set in the constructors, and the outer class passes null to its Command<Open> base.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class OpenResult : Command<Open>
    {
        [JsonProperty("result")]
        public ResultType Result { get; private set; }

        public OpenResult(ResultType result) : base(null)
        {
            Result = result;
        }

        public class ResultType
        {
            [JsonProperty("TMState")]
            public TMState TMState { get; private set; }

            [JsonProperty("TMStateStr")]
            public string TMStateStr { get; private set; }

            [JsonProperty("TMIsOpened")]
            public bool TMIsOpened { get; private set; }

            [JsonProperty("DBSchemaState")]
            public DBSchemaState DBSchemaState { get; private set; }

            public ResultType(TMState tmState, string tmStateStr, bool tmIsOpened, DBSchemaState dbSchemaState)
            {
                TMState = tmState;
                TMStateStr = tmStateStr;
                TMIsOpened = tmIsOpened;
                DBSchemaState = dbSchemaState;
            }
        }
    }
}
