using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Translation memory entry.
    /// </summary>
    public class Entry
    {
        #region properties
        
        /// <summary>
        /// Source segment.
        /// </summary>
        [JsonProperty("source")]
        public Segment Source { get; private set; }

        /// <summary>
        /// Target segment.
        /// </summary>
        [JsonProperty("target")]
        public Segment Target { get; private set; }

        /// <summary>
        /// Previous segment context.
        /// </summary>
        [JsonProperty("pContext")]
        public string PreviousSegmentContext { get; private set; }

        /// <summary>
        /// Following segment context.
        /// </summary>
        [JsonProperty("nContext")]
        public string FollowingSegmentContext { get; private set; }

        /// <summary>
        /// Double context.
        /// </summary>
        [JsonProperty("dContext")]
        public string DoubleContext { get; private set; }
        
        /// <summary>
        /// Meta container.
        /// </summary>
        [JsonProperty("metas")]
        public Dictionary<string, MetaItem> MetaMap;

        /// <summary>
        /// Id of the entry this entry is based on, e.g. it was a non exact match which is now confirmed.
        /// Can be null if it's not based on another entry.
        /// </summary>
        [JsonProperty("rootId")]
        public ulong? RootID { get; private set; }

        /// <summary>
        /// The database itself will assign the id.
        /// </summary>
        [JsonProperty("ID")]
        public ulong ID { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Model.Entry"/> class.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="target">Target.</param>
        /// <param name="pContext">Previous context.</param>
        /// <param name="nContext">Following context.</param>
        /// <param name="dContext">Double context.</param>
        /// <param name="metaMap">Meta data.</param>
        /// <param name="rootID">Root id - if exists.</param>
        [JsonConstructor]
        public Entry(
            Segment source,
            Segment target,
            string pContext,
            string nContext,
            string dContext,
            Dictionary<string, MetaItem> metaMap,
            ulong? rootID = null)
        {
            Source = source;
            Target = target;
            PreviousSegmentContext = pContext;
            FollowingSegmentContext = nContext;
            DoubleContext = dContext;
            MetaMap = metaMap;
            RootID = rootID;

            // ulong.MaxValue marks an entry that has not been stored yet, since the database
            // assigns the real ID. Deserialization also goes through this constructor, and there
            // is no "ID" parameter, so the value is only replaced afterwards if the JSON carries
            // one and the private setter is used.
            ID = ulong.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Model.Entry"/> class.
        /// This is a copy constructor.
        /// </summary>
        /// <param name="entry">Entry.</param>
        public Entry(Entry entry)
        {
            // Shallow copy. Source, Target and MetaMap stay shared with the original, so changing
            // the dictionary through either instance affects both.
            Source = entry.Source;
            Target = entry.Target;
            PreviousSegmentContext = entry.PreviousSegmentContext;
            FollowingSegmentContext = entry.FollowingSegmentContext;
            DoubleContext = entry.DoubleContext;
            MetaMap = entry.MetaMap;
            RootID = entry.RootID;
            // The ID is copied as well, so the copy refers to the same stored entry rather than to
            // a new unsaved one.
            ID = entry.ID;
        }

        #endregion
    }
}
