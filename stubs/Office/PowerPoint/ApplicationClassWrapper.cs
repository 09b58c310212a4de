// Stands in for the PowerPoint application (PowerPoint.Application over COM): it opens the
// stand-in's JSON presentations.
using System.Collections.Generic;

namespace RentaZo.DocConverters.PowerPointInteropWrappers
{
    public class ApplicationClassWrapper
    {
        public ApplicationClassWrapper()
        {
            Presentations = new PresentationsWrapper();
        }

        public PresentationsWrapper Presentations { get; }

        public MsoFeatureInstallWrapper FeatureInstall { get; set; }

        /// <summary>The PowerPoint version this stands in for.</summary>
        public string Version
        {
            get { return "16.0"; }
        }

        /// <summary>Closes every presentation still open.</summary>
        public void Quit()
        {
            foreach (PresentationWrapper p in new List<PresentationWrapper>(Presentations.Open_))
            {
                p.Close();
            }
        }

        public void ReleaseComObject()
        {
        }
    }

    public class PresentationsWrapper
    {
        internal readonly List<PresentationWrapper> Open_ = new List<PresentationWrapper>();

        public PresentationWrapper Open(string fileName, MsoTriStateWrapper readOnly, MsoTriStateWrapper untitled, MsoTriStateWrapper withWindow)
        {
            PresentationWrapper p = PresentationWrapper.Load(fileName, this);
            Open_.Add(p);
            return p;
        }
    }
}
