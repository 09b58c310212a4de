namespace RentaZo.DocConverters.PPTX
{
    /// <summary>
    /// The converter of the PPTX path, which MSPowerPointConverter creates through CreatePPTXConverter.
    /// </summary>
    public class PPTXConverter
    {
    }
}
