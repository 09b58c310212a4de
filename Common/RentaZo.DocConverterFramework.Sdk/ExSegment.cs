namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// One segment: its text, its parts (in order, each ending at its pos) and its formatted spans.
    /// </summary>
    public class ExSegment
    {
        /// <summary>
        /// An empty segment with one part, partID, at position 0.
        /// </summary>
        public ExSegment(string partID)
            : this("", new[] { new ExSegmentPart(partID, 0) }, new ExCharFormat[0])
        {
        }

        public ExSegment(string text, ExSegmentPart[] segmentParts, ExCharFormat[] charFormats)
        {
            this.Text = text;
            this.SegmentParts = segmentParts;
            this.CharFormats = charFormats;
        }

        public string Text { get; }

        public ExSegmentPart[] SegmentParts { get; }

        public ExCharFormat[] CharFormats { get; }
    }
}
