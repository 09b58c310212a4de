using System;
using Newtonsoft.Json;

namespace NGTM.Model
{
    /// <summary>
    /// Holds information on what parts of text are in a certain format,
    /// for example bold or italic.May not contain the entire segment.
    ///
    /// Indexes are UTF-8.
    /// </summary>
    public class FormatRange
    {
        #region properties

        /// <summary>
        /// The UTF-8 index at which the format starts.
        /// </summary>
        [JsonProperty("start")]
        public int UTF8Start { get; private set; }

        /// <summary>
        /// The UTF-8 index at which the format ends.
        /// </summary>
        [JsonProperty("end")]
        public int UTF8End { get; private set; }

        /// <summary>
        /// The range is of not normal format type.
        /// </summary>
        [JsonProperty("type")]
        public FormatRangeType Type { get; private set; }

        #endregion
        #region constructors

        /// <summary>
        /// Start and end are UTF-8 byte offsets, not UTF-16 char indexes. Multi-byte characters in
        /// Text, including the tag placeholder, therefore shift them. Nothing checks that start is
        /// at or below end.
        /// </summary>
        public FormatRange(int utf8Start, int utf8End, FormatRangeType type)
        {
            UTF8Start = utf8Start;
            UTF8End = utf8End;
            Type = type;
        }

        #endregion

        #region enums

        /// <summary>
        /// The values are distinct bits, so they can be combined with OR. For example, Bold |
        /// Italic is 0x03, even though the enum has no [Flags] attribute.
        /// </summary>
        public enum FormatRangeType : byte {
            Normal     = 0x00,
            Bold       = 0x01,
            Italic     = 0x02,
            Underline  = 0x04,
            Superscript = 0x08,
            Subscript = 0x10
        }
        
        #endregion
    }
}
