using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Represents a complete source or target segment.
    /// </summary>
    public class Segment
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Model.Segment"/> class.
        /// </summary>
        /// <param name="tags">Tags.</param>
        /// <param name="formatRanges">Format ranges.</param>
        /// <param name="text">Text.</param>
        public Segment(
            List<Tag> tags,
            List<FormatRange> formatRanges,
            string text)
        {
            // The constructor does not check that the number of placeholders in text matches
            // tags.Count. That invariant rests with the caller.
            Tags = tags;
            FormatRanges = formatRanges;
            Text = text;
        }

        #endregion
        #region properties

        /// <summary>
        /// Contains all tags used in this part of the segment.
        /// In the text, tags are represented by a placeholder.
        /// That placeholder is represented by the static property Tag.Placeholder.
        /// The number of placeholders in the text is equal to the number of tags here
        /// and they appear in order, from left to right.
        /// It is valid to have an empty tag list.
        /// </summary>
        [JsonProperty("tags")]
        public List<Tag> Tags { get; private set; }

        /// <summary>
        /// A (possibly incomplete) list of ranges where formatting is applied.
        /// Every format range has an UTF-8 string index start and end and a set of format flags.
        /// It is valid to have an empty format range list.
        /// A segment may be fully formatted in one format or not at all.
        /// </summary>
        [JsonProperty("formats")]
        public List<FormatRange> FormatRanges { get; private set; }

        /// <summary>
        /// The actual text of the segment. Placeholders for tags are Tag.Placeholder.
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; private set; }

        #endregion
    }
}
