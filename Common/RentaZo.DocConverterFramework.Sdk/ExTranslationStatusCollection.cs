namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// The translation status of the exported segments; handed to ExportDocument.
    /// </summary>
    public class ExTranslationStatusCollection
    {
    }
}
