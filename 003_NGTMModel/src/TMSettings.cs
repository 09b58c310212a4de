/*
 * Holds lookup settings for a translation memory: the result size and score thresholds, tag
 * strictness, filter and LSC settings, and a set of flags. Every member is nullable and defaults
 * to null, so a caller sets only the options it needs. None of the values can change after
 * construction.
 */
using Newtonsoft.Json;

namespace NGTM.Model {
    public class TMSettings {
        [JsonProperty("maxResultSize")]
        public uint? MaxResultSize { get; private set; }
        [JsonProperty("minScore")]
        public uint? MinScore { get; private set; }
        [JsonProperty("minScorePretranslate")]
        public uint? MinScorePretranslate { get; private set; }
        [JsonProperty("strictness")]
        public TagStrictness? Strictness { get; private set; }
        [JsonProperty("filterSettings")]
        public FilterSettings FilterSettings { get; private set; }
        [JsonProperty("bestOnly")]
        public bool? BestOnly { get; private set; }
        [JsonProperty("unambiguityCheck")]
        public bool? UnambiguityCheck { get; private set; }
        [JsonProperty("forPackageCreation")]
        public bool? IsForPackageCreation { get; private set; }
        [JsonProperty("scoreAdjustmentForEntitySub")]
        public bool? ScoreAdjustmentForEntity { get; private set; }
        [JsonProperty("adjustLettercaseAndFormat")]
        public bool? AdjustLettercaseAndFormat { get; private set; }
        [JsonProperty("reverseLookup")]
        public bool? ReverseLookup { get; private set; }
        [JsonProperty("simplifiedSpectreProcessing")]
        public bool? SimplifiedSpectreProcessing { get; private set; }
        [JsonProperty("lscSettings")]
        public LSCSettings LSCSettings { get; private set; }

        /// <summary>
        /// Each argument is passed straight through without range checks. For example, new
        /// TMSettings(minScore: 50) sets MinScore to 50 and leaves every other setting null.
        /// </summary>
        public TMSettings(
            uint? maxResultSize = null,
            uint? minScore = null,
            uint? minScorePretranslate = null,
            TagStrictness? strictness = null,
            bool? bestOnly = null,
            bool? unambiguityCheck = null,
            bool? forPackageCreation = null,
            bool? scoreAdjustmentForEntitySub = null,
            bool? adjustLettercaseAndFormat = null,
            bool? reverseLookup = null,
            bool? simplifiedSpectreProcessing = null,
            LSCSettings lscSettings = null,
            FilterSettings filterSettings = null
        ) {
            MaxResultSize = maxResultSize;
            MinScore = minScore;
            MinScorePretranslate = minScorePretranslate;
            Strictness = strictness;
            BestOnly = bestOnly;
            UnambiguityCheck = unambiguityCheck;
            IsForPackageCreation = forPackageCreation;
            // The parameter matches the JSON key scoreAdjustmentForEntitySub, not the property
            // name ScoreAdjustmentForEntity.
            ScoreAdjustmentForEntity = scoreAdjustmentForEntitySub;
            AdjustLettercaseAndFormat = adjustLettercaseAndFormat;
            ReverseLookup = reverseLookup;
            SimplifiedSpectreProcessing = simplifiedSpectreProcessing;
            LSCSettings = lscSettings;
            FilterSettings = filterSettings;
        }

        /// <summary>
        /// Strictness has no StringEnumConverter, so under Json.NET's default enum handling it is
        /// sent as a number: Strict is 0, Medium is 1 and Permissive is 2. Reordering these members
        /// therefore changes the value sent.
        /// </summary>
        public enum TagStrictness : byte {
            Strict,
            Medium,
            Permissive
        }
    }
}
