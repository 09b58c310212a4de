/*
 * Builds a TMBackup command naming one translation memory and a destination. Both strings are
 * stored as given, without checks, and cannot change after construction.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class BackupTM {
        public BackupTM (string translationMemoryName, string destination) { 
            CommandName = "TMBackup";
            TranslationMemoryName = translationMemoryName;
            Destination = destination;
        }
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TMToBackup")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("destination")]
        public string Destination { get; private set; }
    }
}
