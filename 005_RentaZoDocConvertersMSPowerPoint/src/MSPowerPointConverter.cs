using System;
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.PPTX;

namespace RentaZo.DocConverters.MSPowerPoint
{
    /// <summary>
    /// Base of the PowerPoint converters: the configuration and the hooks of the PPTX path.
    /// </summary>
    public abstract class MSPowerPointConverter : CharacterBasedConverterBase
    {
        public MSPowerPointConverterConfiguration configuration = new MSPowerPointConverterConfiguration();

        /// <summary>
        /// Whether resaves go through the conversion library; it can't be had, so they go through
        /// PowerPoint.
        /// </summary>
        protected bool useAsposeForResave()
        {
            return false;
        }

        protected virtual void ResaveSourceToPptx(string filePath, string savedPptxPath)
        {
            throw new NotSupportedException("The conversion library is not available.");
        }

        protected virtual void ResaveExportedToTarget(string exportedPptxPath, string targetPath)
        {
            throw new NotSupportedException("The conversion library is not available.");
        }

        protected abstract bool IsPowerPointInteropAvailable();

        protected abstract PPTXConverter CreatePPTXConverter();
    }
}
