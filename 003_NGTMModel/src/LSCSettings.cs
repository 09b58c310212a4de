/*
 * Holds optional switches and minimum counts that Newtonsoft.Json reads and writes under the names
 * in the attributes; every value is nullable and is set only by the constructor or by
 * deserialization.
 */
using Newtonsoft.Json;

namespace NGTM.Model
{
    public class LSCSettings
    {
        #region properties

        [JsonProperty("enabled")]
        public bool? Enabled { get; private set; }

        [JsonProperty("showShortHits")]
        public bool? ShowShortHits { get; private set; }

        [JsonProperty("showRareHits")]
        public bool? ShowRareHits { get; private set; }

        /// <summary>
        /// The minimum counts are unsigned, so a given value is never negative, and null keeps an
        /// absent count apart from an explicit 0.
        /// </summary>
        [JsonProperty("minWordCount")]
        public uint? MinWordCount { get; private set; }

        [JsonProperty("minCharCount")]
        public uint? MinCharCount { get; private set; }

        [JsonProperty("minCharCountAsian")]
        public uint? MinCharCountAsian { get; private set; }

        [JsonProperty("minHitCount")]
        public uint? MinHitCount { get; private set; }

        #endregion

        /// <summary>
        /// Every parameter defaults to null, so callers can name just the settings they want and
        /// the rest stay null.
        /// </summary>
        public LSCSettings(bool? enabled = null, bool? showShortHits = null, bool? showRareHits = null, uint? minWordCount = null, uint? minCharCount = null, uint? minCharCountAsian = null, uint? minHitCount = null)
        {
            Enabled = enabled;
            ShowShortHits = showShortHits;
            ShowRareHits = showRareHits;
            MinWordCount = minWordCount;
            MinCharCount = minCharCount;
            MinCharCountAsian = minCharCountAsian;
            MinHitCount = minHitCount;
        }
    }
}
