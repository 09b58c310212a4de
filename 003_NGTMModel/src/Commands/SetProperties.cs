/*
 * Builds a TMPropsSet request that pairs a memory name, under TM, with a CoreTMProperties object,
 * under props. Both are stored as passed.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands
{
    public class SetProperties
    {
        [JsonProperty("name")]
        public string CommandName { get; private set; }

        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }

        [JsonProperty("props")]
        public CoreTMProperties Properties { get; private set; }

        public SetProperties(string translationMemoryName, CoreTMProperties properties)
        {
            CommandName = "TMPropsSet";
            TranslationMemoryName = translationMemoryName;
            Properties = properties;

        }
    }
}
