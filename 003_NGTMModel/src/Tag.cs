using System;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Represents a tag that can be inline or structural.
    /// Tags should not have empty strings as values for their text.
    /// </summary>
    public class Tag
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Model.Tag"/> class.
        /// </summary>
        /// <param name="text">Text/value of the tag.</param>
        /// <param name="type">Type of the tag.</param>
        public Tag(string text, TagType type)
        {
            // An empty text is not rejected here, despite the rule in the class comment.
            Text = text;
            Type = type;
        }

        #endregion
        #region properties

        /// <summary>
        /// Text/value of the tag.
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; private set; }

        /// <summary>
        /// Type of the tag.
        /// </summary>
        [JsonProperty("type")]
        public TagType Type { get; private set; }
        
        #endregion
        #region enums

        /// <summary>
        /// Types
        /// </summary>
        public enum TagType : byte
        {
            /// <summary>
            /// A "tag" without an end.
            /// </summary>
            StructuralSegmentPart,
            /// <summary>
            /// A tag with a beginning.
            /// </summary>
            InlineOpen,
            /// <summary>
            /// A tag with an end.
            /// </summary>
            InlineClose,
            /// <summary>
            /// A tag without beginning or end.
            /// </summary>
            InlineEmpty = 4
        }

        #endregion

        /// <summary>
        /// The placeholder char inside segment text.
        /// </summary>
        public static char Placeholder => '\uFFFC';
    }
}
