/*
 * Builds a TMRestore request for one memory, whose name goes under TMToRestore. The source,
 * destination, temporary and db strings go under lowercase JSON keys of the same names. All five
 * constructor arguments are required, and each is stored as passed in the property of matching
 * name.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class RestoreTM
    {
        public RestoreTM(string translationMemoryName, string source, string destination, string temporary, string db)
        {
            CommandName = "TMRestore";
            TranslationMemoryName = translationMemoryName;
            Source = source;
            Destination = destination;
            Temporary = temporary;
            DB = db;
        }

        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TMToRestore")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("source")]
        public string Source { get; private set; }

        [JsonProperty("destination")]
        public string Destination { get; private set; }

        [JsonProperty("temporary")]
        public string Temporary { get; private set; }

        [JsonProperty("db")]
        public string DB { get; private set; }
    }
}
