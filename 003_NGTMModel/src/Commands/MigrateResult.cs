/*
 * Wraps the reply to a Migrate request: the JSON key result holds an object whose
 * DBMigrationResult field gives the outcome. Both classes take their values in their constructors,
 * and the outer one passes null to its base.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class MigrateResult : Command<Migrate>
    {
        [JsonProperty("result")]
        public ResultType Result { get; private set; }

        public MigrateResult(ResultType result) : base(null)
        {
            Result = result;
        }

        public class ResultType
        {
            [JsonProperty("DBMigrationResult")]
            public DBMigrationResult DBMigrationResult { get; private set; }

            public ResultType(DBMigrationResult dbMigrationResult)
            {
                DBMigrationResult = dbMigrationResult;
            }
        }
    }
}
