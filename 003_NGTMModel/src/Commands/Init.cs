/*
 * Builds the startup command. It carries the location of the translation memories, the log
 * directory and level, an optional cache type and an NGTMCustomConfig with two options. Unlike the
 * other commands it has no "name" key. A null location, log directory or cache type is left out of
 * the JSON, which lets CreateTempTMOnly send no location and a tempdb cache type instead.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class NGTMCustomConfig {

        [JsonProperty("NGTMIndexBehaviour")]
        public string NGTMIndexBehaviour { get; private set; }
        [JsonProperty("SimplifiedSpectreProcessing")]
        public bool SimplifiedSpectreProcessing { get; private set; }
        /// <summary>
        /// Defaults: SimplifiedSpectreProcessing is off and NGTMIndexBehaviour is an empty string
        /// rather than null.
        /// </summary>
        public NGTMCustomConfig()
        {
            SimplifiedSpectreProcessing = false;
            NGTMIndexBehaviour = string.Empty;

        }

        /// <summary>
        /// The parameters share the property names, so "this." is what assigns the properties
        /// instead of the parameters themselves.
        /// </summary>
        public NGTMCustomConfig(bool SimplifiedSpectreProcessing, string NGTMIndexBehaviour)
        {
            this.SimplifiedSpectreProcessing = SimplifiedSpectreProcessing;
            this.NGTMIndexBehaviour = NGTMIndexBehaviour;

        }
    }
    public class InitCommand {
        public const string TempDBCacheType = "tempdb";

        [JsonProperty("TMsLocation", NullValueHandling = NullValueHandling.Ignore)]
        public string NGTMPath { get; private set; }
        [JsonProperty("LogDirectory", NullValueHandling = NullValueHandling.Ignore)]
        public string LogDirectory { get; private set; }
        [JsonProperty("LogLevel")]
        public string LogLevel { get; private set; }
        [JsonProperty("cacheType", NullValueHandling = NullValueHandling.Ignore)]
        public string CacheType { get; private set; }

        [JsonProperty("CustomConfig")]
        public NGTMCustomConfig CustomConfig { get; private set; }
        /// <summary>
        /// Short form: the log directory is null and so omitted, the log level is fixed to E, the
        /// custom config uses its defaults, and the cache type is left unset and omitted.
        /// </summary>
        public InitCommand(string path) {
            NGTMPath = path;
            LogDirectory = null;
            LogLevel = "E";

            CustomConfig = new NGTMCustomConfig();
        }
        public InitCommand(string path, string logDirectory, string logLevel,bool SimplifiedSpectreProcessing, string NGTMIndexBehaviour) {
            NGTMPath = path;
            LogDirectory = logDirectory;
            LogLevel = logLevel;
            CustomConfig = new NGTMCustomConfig(SimplifiedSpectreProcessing, NGTMIndexBehaviour);
        }

        /// <summary>
        /// A null path drops TMsLocation from the JSON. The object initializer sets CacheType to
        /// tempdb, which the private setter allows because this code runs inside the class.
        /// </summary>
        public static InitCommand CreateTempTMOnly(string logDirectory, string logLevel, bool SimplifiedSpectreProcessing, string NGTMIndexBehaviour) {
            return new InitCommand(null, logDirectory, logLevel, SimplifiedSpectreProcessing, NGTMIndexBehaviour) {
                CacheType = TempDBCacheType

            };
        }
    }
}
