// Stands in for the PowerPoint/Office interop enums the converter uses (same numeric values).
namespace RentaZo.DocConverters.PowerPointInteropWrappers
{
    /// <summary>
    /// Office's MsoTriState also has msoCTrue (1) and msoTriStateToggle (-3), absent here.
    /// </summary>
    public enum MsoTriStateWrapper
    {
        msoTrue = -1,
        msoFalse = 0,
        msoTriStateMixed = -2
    }

    public enum MsoShapeTypeWrapper
    {
        msoGroup = 6,
        msoTextEffect = 15,
        msoTextBox = 17,
        msoTable = 19
    }

    public enum PpSaveAsFileTypeWrapper
    {
        ppSaveAsPresentation = 1,
        ppSaveAsTemplate = 5,
        ppSaveAsShow = 7,
        ppSaveAsDefault = 11,
        ppSaveAsHTML = 12,
        ppSaveAsOpenXMLPresentation = 24
    }

    public enum MsoFeatureInstallWrapper
    {
        msoFeatureInstallNone = 0,
        msoFeatureInstallOnDemand = 1
    }
}
