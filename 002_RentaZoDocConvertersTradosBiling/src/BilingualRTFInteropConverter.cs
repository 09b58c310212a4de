/*
 * Routes each Word save or resave step that the base converter declares to a WordInteropOperations
 * helper instead of the base code. The helper gets this converter as its IWordInteropHost, so it
 * can read the converter's folders, paths, settings and file system, report progress, and call the
 * base class's own versions of the same steps. Control therefore goes from an override here into
 * the helper, and may come back through an explicit interface member into the base class.
 */
using System.IO.Abstractions;
using RentaZo.DocConverters.MSWord;
using RentaZo.DocConverters.WordInterop.Common;

namespace RentaZo.DocConverters.TradosBilingualRTF.Interop
{
    public class BilingualRTFInteropConverter : BilingualRTFConverter, IWordInteropHost
    {
        /// <summary>
        /// Created once in the constructor and kept for the converter's lifetime; it holds a
        /// reference back to this object.
        /// </summary>
        private readonly WordInteropOperations interop;

        public BilingualRTFInteropConverter()
        {
            // Passing this hands the helper every IWordInteropHost member below.
            this.interop = new WordInteropOperations(this);
        }

        protected override bool IsWordInteropAvailable()
        {
            return this.interop.IsWordInteropAvailable();
        }

        protected override void ReleaseWordApp()
        {
            this.interop.ReleaseWordApp();
        }

        protected override void ResaveSourceAsDocx(string filePath)
        {
            this.interop.ResaveSourceAsDocx(filePath);
        }

        protected override void ResaveExportedDocument(string targetPath)
        {
            this.interop.ResaveExportedDocument(targetPath);
        }

        protected override void SaveExportedRtfAsDoc(string tempRTFOutputFilePath, string targetPath)
        {
            this.interop.SaveExportedRtfAsDoc(tempRTFOutputFilePath, targetPath);
        }

        protected override void saveDocumentAsRTF(string filePath)
        {
            this.interop.SaveDocumentAsRTF(filePath);
        }

        IDirectoryInfo IWordInteropHost.TemporaryFolder
        {
            // Each property reads the base state at call time, so the helper sees current values
            // rather than a snapshot.
            get { return this.temporaryFolder; }
        }

        string IWordInteropHost.SegmentedFilePath
        {
            get { return this.segmentedFilePath; }
        }

        bool IWordInteropHost.SaveRtfWithWord
        {
            get { return base.SaveRtfWithWord; }
        }

        IFileSystem IWordInteropHost.FileSystem
        {
            get { return base.FileSystem; }
        }

        bool IWordInteropHost.ShouldUseAspose()
        {
            return base.ShouldUseAspose();
        }

        void IWordInteropHost.AddProgressMessage(string message, bool isWarning)
        {
            base.AddMessageToProgressDlg(message, isWarning);
        }

        object IWordInteropHost.GetDocxFileFormat()
        {
            // The format comes from the base Config and is passed back untyped as object.
            return MSWordConverter.GetDocxFileFormat(base.Config);
        }

        /// <summary>
        /// Calling through base skips the override above, so the call reaches the base class code
        /// instead of going back into interop.
        /// </summary>
        void IWordInteropHost.ResaveSourceAsDocxWithAspose(string filePath)
        {
            base.ResaveSourceAsDocx(filePath);
        }

        void IWordInteropHost.ResaveExportedDocumentWithAspose(string targetPath)
        {
            base.ResaveExportedDocument(targetPath);
        }

        void IWordInteropHost.SaveExportedRtfAsDocWithAspose(string tempRtfPath, string targetPath)
        {
            base.SaveExportedRtfAsDoc(tempRtfPath, targetPath);
        }

        void IWordInteropHost.SaveDocumentAsRtfWithAspose(string filePath)
        {
            base.saveDocumentAsRTF(filePath);
        }
    }
}
