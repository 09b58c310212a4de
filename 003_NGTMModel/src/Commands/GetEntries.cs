/*
 * Builds an EntryGet command for a named translation memory, with From as a ulong and Count as a
 * uint, sent as from and count without any checks. The command name is fixed.
 */
using Newtonsoft.Json;

namespace NGTM.Model.Commands {
    public class GetEntries  {
        [JsonProperty("name")]
        public string CommandName { get; private set; }
        [JsonProperty("TM")]
        public string TranslationMemoryName { get; private set; }
        [JsonProperty("from")]
        public ulong From { get; private set; }
        [JsonProperty("count")]
        public uint Count { get; private set; }

        public GetEntries (
            string translationMemoryName,
            ulong from,
            uint count
        ){
            CommandName = "EntryGet";
            TranslationMemoryName = translationMemoryName;
            From = from;
            Count = count;
        }
    }
}
