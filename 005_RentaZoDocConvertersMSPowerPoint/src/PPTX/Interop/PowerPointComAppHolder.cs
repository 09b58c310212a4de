using RentaZo.DocConverters.PowerPointInteropWrappers;

namespace RentaZo.DocConverters.PPTX.Interop
{
    /// <summary>
    /// The one PowerPoint instance the resaves share; callers hold AppLock while they use it.
    /// </summary>
    public static class PowerPointComAppHolder
    {
        public static readonly object AppLock = new object();

        private static ApplicationClassWrapper app;

        public static void EnsureApp()
        {
            if (app == null)
            {
                app = new ApplicationClassWrapper();
            }
        }

        public static PresentationWrapper OpenPresentation(string path, MsoTriStateWrapper readOnly, MsoTriStateWrapper untitled, MsoTriStateWrapper withWindow)
        {
            return app.Presentations.Open(path, readOnly, untitled, withWindow);
        }

        public static void CloseApp()
        {
            if (app != null)
            {
                app.Quit();
                app.ReleaseComObject();
                app = null;
            }
        }

        /// <summary>Gives back an instance from the pool: one that we started is quit.</summary>
        public static void ReleaseApp(ApplicationClassWrapper application, bool startedByUs)
        {
            if (startedByUs)
            {
                application.Quit();
            }
            application.ReleaseComObject();
        }
    }
}
