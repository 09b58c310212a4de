/*
 * Builds a TMMigrate request that names one translation memory under the JSON key TMToMigrate,
 * with an optional progress ID that stays null when not given.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class Migrate
    {
        public Migrate(string translationMemoryName, string progressID = null)
        {
            CommandName = "TMMigrate";
            this.TranslationMemoryName = translationMemoryName;
            this.ProgressID = progressID;
        }

        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TMToMigrate")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("progressID")]
        public string ProgressID { get; private set; }
    }
}
