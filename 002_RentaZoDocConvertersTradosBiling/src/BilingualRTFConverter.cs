using System.IO.Abstractions;
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.MSWord;
using RentaZo.DocConverters.WordInteropWrappers;

namespace RentaZo.DocConverters.TradosBilingualRTF
{
    /// <summary>
    /// Bilingual RTF documents. Import saves the source (.rtf or .doc) as the working RTF that is segmented;
    /// export writes the exported RTF to the target. The conversion steps are virtual: these bodies do them
    /// with the conversion library, a Word-based converter overrides them.
    /// </summary>
    public class BilingualRTFConverter : CharacterBasedConverterBase
    {
        protected IDirectoryInfo temporaryFolder;
        protected string segmentedFilePath;

        public MSWordConverterConfiguration Config { get; set; } = new MSWordConverterConfiguration();

        protected bool SaveRtfWithWord
        {
            get { return Config.SaveRtfWithWord; }
        }

        protected bool ShouldUseAspose()
        {
            return Config.UseConversionLibrary;
        }

        /// <summary>
        /// Import: a .doc source is resaved as .docx into the temporary folder, then the source is saved as the
        /// working RTF in the working directory. Returns the working RTF's path.
        /// </summary>
        public string PrepareSource(string filePath, string workingDirectory)
        {
            this.workingDirectory = workingDirectory;
            workingFileName = FileSystem.Path.GetFileNameWithoutExtension(filePath);
            temporaryFolder = FileSystem.Directory.CreateDirectory(FileSystem.Path.Combine(workingDirectory, "temp"));
            segmentedFilePath = FileSystem.Path.Combine(workingDirectory, workingFileName + ".rtf");
            try
            {
                if (FileSystem.Path.GetExtension(filePath).ToLowerInvariant() == ".doc")
                    ResaveSourceAsDocx(filePath);
                saveDocumentAsRTF(filePath);
            }
            finally
            {
                ReleaseWordApp();
            }
            return segmentedFilePath;
        }

        /// <summary>
        /// Export: the exported RTF becomes the target (saved as .doc for a .doc target), which is then resaved.
        /// </summary>
        public void WriteTarget(string tempRTFOutputFilePath, string targetPath)
        {
            try
            {
                if (FileSystem.Path.GetExtension(targetPath).ToLowerInvariant() == ".doc")
                    SaveExportedRtfAsDoc(tempRTFOutputFilePath, targetPath);
                else
                    FileSystem.File.Copy(tempRTFOutputFilePath, targetPath, true);
                ResaveExportedDocument(targetPath);
            }
            finally
            {
                ReleaseWordApp();
            }
        }

        protected virtual bool IsWordInteropAvailable()
        {
            return false;
        }

        protected virtual void ReleaseWordApp()
        {
        }

        protected virtual void ResaveSourceAsDocx(string filePath)
        {
            convertWithLibrary(filePath, FileSystem.Path.Combine(temporaryFolder.FullName, FileSystem.Path.GetFileNameWithoutExtension(filePath) + ".docx"));
        }

        protected virtual void ResaveExportedDocument(string targetPath)
        {
            convertWithLibrary(targetPath, targetPath);
        }

        protected virtual void SaveExportedRtfAsDoc(string tempRTFOutputFilePath, string targetPath)
        {
            convertWithLibrary(tempRTFOutputFilePath, targetPath);
        }

        protected virtual void saveDocumentAsRTF(string filePath)
        {
            convertWithLibrary(filePath, segmentedFilePath);
        }

        /// <summary>
        /// The conversion library can't be had here: its conversions go through the Word stand-in.
        /// </summary>
        private void convertWithLibrary(string sourcePath, string targetPath)
        {
            AddMessageToProgressDlg($"Conversion library: saving {FileSystem.Path.GetFileName(sourcePath)} as {FileSystem.Path.GetFileName(targetPath)}", false);
            WdSaveFormatWrapper format;
            switch (FileSystem.Path.GetExtension(targetPath).ToLowerInvariant())
            {
                case ".docx": format = WdSaveFormatWrapper.wdFormatXMLDocument; break;
                case ".rtf": format = WdSaveFormatWrapper.wdFormatRTF; break;
                default: format = WdSaveFormatWrapper.wdFormatDocument; break;
            }
            var app = new ApplicationClassWrapper();
            try
            {
                DocumentWrapper document = app.Documents.Open(sourcePath);
                document.SaveAs2(targetPath, format);
                document.Close(false);
            }
            finally
            {
                app.Quit(false);
            }
        }
    }
}
