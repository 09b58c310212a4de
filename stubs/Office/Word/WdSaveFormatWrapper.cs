// Stand-in for Microsoft Word's WdSaveFormat: the file formats Document.SaveAs2 is asked for (Word's own values).
namespace RentaZo.DocConverters.WordInteropWrappers
{
    public enum WdSaveFormatWrapper
    {
        wdFormatDocument = 0,
        wdFormatRTF = 6,
        wdFormatXMLDocument = 12
    }
}
