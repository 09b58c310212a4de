namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// What kind of HTML Convert2Htmlp is given.
    /// </summary>
    public enum SourceType
    {
        HTML_Content_Dir,
        PREVIEW
    }
}
