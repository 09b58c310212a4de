// Stand-in for Microsoft Word's Documents collection: opening a file.
using System.IO;

namespace RentaZo.DocConverters.WordInteropWrappers
{
    public class DocumentsWrapper
    {
        private readonly ApplicationClassWrapper app;

        internal DocumentsWrapper(ApplicationClassWrapper app)
        {
            this.app = app;
        }

        /// <summary>
        /// Like Word, reads the file when it is opened: later saves convert this copy.
        /// </summary>
        public DocumentWrapper Open(string FileName)
        {
            if (!File.Exists(FileName))
                throw new FileNotFoundException("Word could not open the document.", FileName);
            string copy = Path.Combine(app.NewFolder(), Path.GetFileName(FileName));
            File.Copy(FileName, copy);
            return new DocumentWrapper(app, copy);
        }
    }
}
