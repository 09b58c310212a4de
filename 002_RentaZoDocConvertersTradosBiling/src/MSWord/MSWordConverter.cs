using RentaZo.DocConverters.WordInteropWrappers;

namespace RentaZo.DocConverters.MSWord
{
    public static class MSWordConverter
    {
        /// <summary>
        /// The format Word saves .docx files in.
        /// </summary>
        public static object GetDocxFileFormat(MSWordConverterConfiguration config)
        {
            return WdSaveFormatWrapper.wdFormatXMLDocument;
        }
    }
}
