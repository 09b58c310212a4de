using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Properties generated when a Schema gets updated
    /// </summary>
    public class GeneratedTMProperties
    {
        #region properties

        /// <summary>
        /// Whether the underlying DB is complient with the current supported schema or not.
        /// This will be null until acheved otherwise, i.e. until it's forcefully or implicitly updated.
        /// </summary>
		[JsonProperty("dbSchemaState")]
        public DBSchemaState? DBSchemaState { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Null means the schema state is not yet known and is left as null in the data.
        /// </summary>
        public GeneratedTMProperties(DBSchemaState? dbSchemaState = null)
        {
            this.DBSchemaState = dbSchemaState;
        }

        #endregion
    }
}
