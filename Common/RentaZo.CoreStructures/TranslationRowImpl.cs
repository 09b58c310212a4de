namespace RentaZo.CoreStructures
{
    /// <summary>
    /// One row of the translation grid; handed to ExportDocument.
    /// </summary>
    public class TranslationRowImpl
    {
    }
}
