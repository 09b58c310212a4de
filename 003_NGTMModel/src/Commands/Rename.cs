/*
 * Builds a TMRename request that carries the old and new memory names under TMOld and TMNew, plus
 * a new path under TMNewPath.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class Rename
    {
        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TMOld")]
        public string TranslationMemoryOldName { get; private set; }

        [JsonProperty("TMNew")]
        public string TranslationMemoryNewName { get; private set; }

        [JsonProperty("TMNewPath")]
        public string TranslationMemoryNewPath { get; private set; }

        /// <summary>
        /// Only the new path is optional, and it is null when omitted; both names are required
        /// arguments.
        /// </summary>
        public Rename(string translationMemoryOldName, string translationMemoryNewName, string translationMemoryNewPath = null)
        {
            CommandName = "TMRename";
            TranslationMemoryOldName = translationMemoryOldName;
            TranslationMemoryNewName = translationMemoryNewName;
            TranslationMemoryNewPath = translationMemoryNewPath;
        }
    }
}
