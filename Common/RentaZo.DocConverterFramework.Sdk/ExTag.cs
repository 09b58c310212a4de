namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// A tag placed in a segment's text; pos is the text position it stands at.
    /// </summary>
    public class ExTag
    {
        public int pos;
    }
}
