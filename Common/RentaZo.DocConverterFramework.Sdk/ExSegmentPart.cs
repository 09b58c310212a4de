namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// The end of one segment part: the part runs from the previous part's pos (or 0) to this pos.
    /// PartID is the part's label number without the "L"; Info is what the converter returned for it.
    /// </summary>
    public class ExSegmentPart : ExTag
    {
        public ExSegmentPart(string partID, int pos)
        {
            this.PartID = partID;
            this.pos = pos;
        }

        public string PartID { get; }

        public SegmentPartInfo Info { get; set; }
    }
}
