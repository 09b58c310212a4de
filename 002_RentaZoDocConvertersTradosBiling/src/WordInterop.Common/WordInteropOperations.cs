/*
 * Runs the converter's conversion steps through Word when the host allows it, and through the
 * host's library steps otherwise. Each public step first asks useWord: the host's ShouldUseAspose
 * forces the library, otherwise Word is used if an instance is already open or Word is installed.
 * If neither holds, a warning is posted and the library is used. Word steps share one instance
 * held in wordApp, started on first use and kept open across steps until ReleaseWordApp quits it.
 */
using RentaZo.DocConverters.WordInteropWrappers;

namespace RentaZo.DocConverters.WordInterop.Common
{
    /// <summary>
    /// The conversion steps done through Word. Each step goes to the host's library step instead when the
    /// host's settings ask for the library or Word is not available.
    /// </summary>
    public class WordInteropOperations
    {
        private readonly IWordInteropHost host;
        private ApplicationClassWrapper wordApp;

        public WordInteropOperations(IWordInteropHost host)
        {
            this.host = host;
        }

        public bool IsWordInteropAvailable()
        {
            // An instance this object has already started counts as available without checking the
            // installation again.
            return wordApp != null || ApplicationClassWrapper.IsInstalled();
        }

        public void ReleaseWordApp()
        {
            if (wordApp == null)
                return;
            wordApp.Quit(false);
            // Clearing the field lets the next Word step start a fresh instance instead of using
            // the one that was quit.
            wordApp = null;
        }

        public void ResaveSourceAsDocx(string filePath)
        {
            if (!useWord())
            {
                host.ResaveSourceAsDocxWithAspose(filePath);
                return;
            }
            string docxPath = host.FileSystem.Path.Combine(host.TemporaryFolder.FullName, host.FileSystem.Path.GetFileNameWithoutExtension(filePath) + ".docx");
            saveWithWord(filePath, docxPath, host.GetDocxFileFormat());
        }

        public void ResaveExportedDocument(string targetPath)
        {
            if (!useWord())
            {
                host.ResaveExportedDocumentWithAspose(targetPath);
                return;
            }
            // The document is resaved in place in the format its extension names, so a target
            // "out.RTF" lowercases to ".rtf" and is saved as RTF.
            saveWithWord(targetPath, targetPath, formatOf(targetPath));
        }

        public void SaveExportedRtfAsDoc(string tempRTFOutputFilePath, string targetPath)
        {
            if (!useWord())
            {
                host.SaveExportedRtfAsDocWithAspose(tempRTFOutputFilePath, targetPath);
                return;
            }
            saveWithWord(tempRTFOutputFilePath, targetPath, WdSaveFormatWrapper.wdFormatDocument);
        }

        public void SaveDocumentAsRTF(string filePath)
        {
            // When SaveRtfWithWord is false, the short-circuit skips useWord, so the RTF goes to
            // the library without the "Word is not available" warning.
            if (!host.SaveRtfWithWord || !useWord())
            {
                host.SaveDocumentAsRtfWithAspose(filePath);
                return;
            }
            saveWithWord(filePath, host.SegmentedFilePath, WdSaveFormatWrapper.wdFormatRTF);
        }

        private bool useWord()
        {
            if (host.ShouldUseAspose())
                return false;
            if (IsWordInteropAvailable())
                return true;
            // This warning is posted again on every step that falls back.
            host.AddProgressMessage("Word is not available; the conversion library is used instead.", true);
            return false;
        }

        private void saveWithWord(string sourcePath, string targetPath, object format)
        {
            host.AddProgressMessage($"Word: saving {host.FileSystem.Path.GetFileName(sourcePath)} as {host.FileSystem.Path.GetFileName(targetPath)}", false);
            // Created only on first use, then reused by later steps until ReleaseWordApp.
            if (wordApp == null)
                wordApp = new ApplicationClassWrapper();
            DocumentWrapper document = wordApp.Documents.Open(sourcePath);
            try
            {
                document.SaveAs2(targetPath, format);
            }
            finally
            {
                // Closed without saving changes even if SaveAs2 throws, so no document stays open
                // in the shared instance.
                document.Close(false);
            }
        }

        private object formatOf(string path)
        {
            switch (host.FileSystem.Path.GetExtension(path).ToLowerInvariant())
            {
                case ".docx": return host.GetDocxFileFormat();
                case ".rtf": return WdSaveFormatWrapper.wdFormatRTF;
                default: return WdSaveFormatWrapper.wdFormatDocument;
            }
        }
    }
}
