namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// What the program tells a converter about one export; handed to ExportDocument.
    /// </summary>
    public class DocumentExportInfo
    {
    }
}
