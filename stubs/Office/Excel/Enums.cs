// Stands in for the Excel/Office interop enumerations that the Excel converter names (values as Excel's).
namespace RentaZo.DocConverters.ExcelInteropWrappers
{
    public enum MsoTriStateWrapper { msoTrue = -1, msoFalse = 0 }

    public enum MsoFeatureInstallWrapper { msoFeatureInstallNone = 0, msoFeatureInstallOnDemand = 1 }

    public enum XlSheetVisibilityWrapper { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }

    public enum XlReferenceStyleWrapper { xlA1 = 1 }

    public enum XlFileFormatWrapper
    {
        xlCSV = 6, xlTemplate = 17, xlHtml = 44, xlOpenXMLWorkbook = 51, xlOpenXMLWorkbookMacroEnabled = 52,
        xlExcel12 = 50, xlExcel8 = 56, xlNormal = -4143
    }

    public enum XlSaveAsAccessModeWrapper { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
}
