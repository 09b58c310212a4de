/*
 * Extends Entry with two context hashes and lists of tag and entity position pairs, which are the
 * shapes that GetEntriesResult and GetEntryResult deserialize into. TagPair and EntityPair hold
 * the pair data. Nothing in this class assigns the extra fields, so only deserialization fills
 * them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NGTM.Model.Commands {
    public class EntryExtended : Entry {
        [JsonProperty("contextHash")]
        public ulong ContextHash { get; private set; }
        [JsonProperty("dContextHash")]
        public ulong DContextHash { get; private set; }
        [JsonProperty("tagPairs")]
        public List<TagPair> TagPairs { get; private set; }
        [JsonProperty("entityPairs")]
        public List<EntityPair> EntityPairs { get; private set; }

        /// <summary>
        /// Json.NET builds instances through this constructor, which forwards the Entry fields to
        /// the base. The hashes and pair lists are not parameters, so they are filled afterwards
        /// through their private setters.
        /// </summary>
        [JsonConstructor]
        public EntryExtended(
            Segment source,
            Segment target,
            string pContext,
            string nContext,
            string dContext,
            Dictionary<string, MetaItem> metaMap,
            ulong? rootID = null
        ) : base(source, target, pContext, nContext, dContext, metaMap, rootID) { }

        /// <summary>
        /// The cast selects the base Entry constructor, so only the Entry part is copied.
        /// ContextHash and DContextHash start at 0, and TagPairs and EntityPairs start as null.
        /// </summary>
        public EntryExtended(EntryExtended entryExtended) : base((Entry)entryExtended) { }

        /// <summary>
        /// Starting from a plain Entry has the same result: the extra fields keep their default
        /// values.
        /// </summary>
        public EntryExtended(Entry entry) : base(entry) { }
    }

    public class TagPair {
        [JsonProperty("srcPos")]
        public ushort SrcPos { get; private set; }
        [JsonProperty("trgPos")]
        public ushort TrgPos { get; private set; }

        [JsonConstructor]
        public TagPair(ushort srcPos, ushort trgPos) {
            SrcPos = srcPos;
            TrgPos = trgPos;
        }
    }

    /// <summary>
    /// The word indexes are ushorts, so they can be at most 65535. The sub-part start and length
    /// are bytes, so they range from 0 to 255.
    /// </summary>
    public class EntityPair {
        [JsonProperty("srcWordIX")]
        public ushort SrcWordIX { get; private set; }
        [JsonProperty("trgWordIX")]
        public ushort TrgWordIX { get; private set; }
        [JsonProperty("subPartStart")]
        public byte SubPartStart { get; private set; }
        [JsonProperty("subPartLength")]
        public byte SubPartLength { get; private set; }
        [JsonProperty("targetFormat")]
        public ushort TargetFormat { get; private set; }

        [JsonConstructor]
        public EntityPair(ushort srcWordIX, ushort trgWordIX, byte subPartStart, byte subPartLength, ushort targetFormat) {
            SrcWordIX = srcWordIX;
            TrgWordIX = trgWordIX;
            SubPartStart = subPartStart;
            SubPartLength = subPartLength;
            TargetFormat = targetFormat;
        }
    }
}
