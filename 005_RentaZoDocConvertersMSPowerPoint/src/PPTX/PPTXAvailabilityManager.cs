using RentaZo.DocConverters.PowerPointInteropWrappers;

namespace RentaZo.DocConverters.PPTX
{
    /// <summary>
    /// What the installed PowerPoint can do.
    /// </summary>
    public static class PPTXAvailabilityManager
    {
        /// <summary>The major version of the installed PowerPoint (16 for "16.0").</summary>
        public static int OfficeVersion
        {
            get
            {
                string version = new ApplicationClassWrapper().Version;
                return int.Parse(version.Substring(0, version.IndexOf('.')));
            }
        }

        /// <summary>PowerPoint reads and writes PPTX from version 12 (2007) on.</summary>
        public static bool PPTXCapable
        {
            get { return OfficeVersion >= 12; }
        }
    }
}
