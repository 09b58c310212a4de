namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// What a converter tells about a labelled segment part: where it sits, its context and comment.
    /// </summary>
    public class SegmentPartInfo
    {
        public string structuralcontext;
        public string context;
        public string comment;
    }
}
