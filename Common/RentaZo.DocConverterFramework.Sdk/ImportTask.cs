namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// What the program asks of one import; handed to OpenDocument.
    /// </summary>
    public class ImportTask
    {
    }
}
