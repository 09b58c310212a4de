namespace RentaZo.DocConverters.PPTX.Interop
{
    /// <summary>
    /// The PPTX-path converter that works over PowerPoint.
    /// </summary>
    public class PPTXInteropConverter : PPTXConverter
    {
    }
}
