// Stand-in for Microsoft Word's Document: saving in another format and closing.
using System.IO;

namespace RentaZo.DocConverters.WordInteropWrappers
{
    public class DocumentWrapper
    {
        private readonly ApplicationClassWrapper app;
        private readonly string openedCopy;

        internal DocumentWrapper(ApplicationClassWrapper app, string openedCopy)
        {
            this.app = app;
            this.openedCopy = openedCopy;
        }

        /// <summary>
        /// FileFormat is a WdSaveFormatWrapper value, passed as object as Word's own SaveAs2 takes it.
        /// </summary>
        public void SaveAs2(string FileName, object FileFormat)
        {
            app.Convert(openedCopy, FileName, (WdSaveFormatWrapper)FileFormat);
        }

        public void Close(bool SaveChanges)
        {
            Directory.Delete(Path.GetDirectoryName(openedCopy), true);
        }
    }
}
