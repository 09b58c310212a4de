/*
 * Tests the Trados bilingual RTF converter's source preparation and target writing, and how
 * WordInteropOperations picks Word or the conversion library through IWordInteropHost. The
 * constructor writes a one-segment bilingual RTF that every real conversion starts from. `convert`
 * drives Word through the wrappers to make .doc inputs and read results back as RTF. One theory
 * case replaces PATH to hide Word, so the original is captured at construction and restored in
 * Dispose. RecordingHost stands in for the converter, recording library calls and warnings instead
 * of converting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using RentaZo.DocConverters.TradosBilingualRTF.Interop;
using RentaZo.DocConverters.WordInterop.Common;
using RentaZo.DocConverters.WordInteropWrappers;
using Xunit;

namespace BackEnd.Tests.Trados
{
    /// <summary>
    /// Each LibreOffice run takes a second or two, so only the jobs and ReleaseWordApp convert for real;
    /// the choice between Word and the library is checked on a host that records the library calls.
    /// </summary>
    public class BilingualRTFConverterTests : IDisposable
    {
        /// <summary>
        /// The segment is marked {0&gt;source&lt;}0{&gt;target&lt;0} in the tw4winMark character
        /// style. assertHoldsSourceText checks that both halves survive each conversion.
        /// </summary>
        private const string BilingualRtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}{\f1 Courier New;}}{\colortbl;\red128\green0\blue128;}
{\stylesheet{\s0 Normal;}{\*\cs1\f1\cf1 tw4winMark;}}
\pard\plain {\cs1\f1\cf1 \{0>}Hello world.{\cs1\f1\cf1 <\}0\{>}Hallo Welt.{\cs1\f1\cf1 <0\}}\par
}";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "trados-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string rtfPath;
        /// <summary>
        /// Field initialisers run before any test body, so this holds PATH as it was before a test
        /// changes it.
        /// </summary>
        private readonly string path = Environment.GetEnvironmentVariable("PATH");

        public BilingualRTFConverterTests()
        {
            Directory.CreateDirectory(dir);
            rtfPath = Path.Combine(dir, "bilingual.rtf");
            File.WriteAllText(rtfPath, BilingualRtf);
        }

        public void Dispose()
        {
            // PATH is restored before the folder is deleted, so the next test sees the normal PATH
            // even if the delete throws.
            Environment.SetEnvironmentVariable("PATH", path);
            Directory.Delete(dir, true);
        }

        private static void assertHoldsSourceText(string text)
        {
            Assert.Contains("Hello world.", text);
            Assert.Contains("Hallo Welt.", text);
        }

        /// <summary>
        /// Each call starts its own application and quits it after closing the document without
        /// saving changes.
        /// </summary>
        private static void convert(string sourcePath, string targetPath, WdSaveFormatWrapper format)
        {
            var app = new ApplicationClassWrapper();
            DocumentWrapper document = app.Documents.Open(sourcePath);
            document.SaveAs2(targetPath, format);
            document.Close(false);
            app.Quit(false);
        }

        [Fact]
        public void Prepare_DocSource_WritesDocxAndWorkingRtfThroughWord()
        {
            string docPath = Path.Combine(dir, "source.doc");
            convert(rtfPath, docPath, WdSaveFormatWrapper.wdFormatDocument);
            var converter = new BilingualRTFInteropConverter();

            // PrepareSource returns work/<name>.rtf and also leaves work/temp/<name>.docx. The
            // docx is a zip whose word/document.xml holds the text.
            string workingRtf = converter.PrepareSource(docPath, Path.Combine(dir, "work"));

            Assert.Equal(Path.Combine(dir, "work", "source.rtf"), workingRtf);
            assertHoldsSourceText(File.ReadAllText(workingRtf));
            using (var docx = new ZipArchive(File.OpenRead(Path.Combine(dir, "work", "temp", "source.docx"))))
            using (var reader = new StreamReader(docx.GetEntry("word/document.xml").Open()))
                assertHoldsSourceText(reader.ReadToEnd());
            // The docx is saved before the RTF, and both go through Word.
            Assert.Equal(new[] { "Word: saving source.doc as source.docx", "Word: saving source.doc as source.rtf" }, converter.ProgressMessages.Select(m => m.Message));
        }

        [Fact]
        public void Finish_WithLibrarySettings_WritesDocTargetThroughLibrary()
        {
            string targetPath = Path.Combine(dir, "target.doc");
            var converter = new BilingualRTFInteropConverter();
            // With the library setting on, both target steps use the library: the RTF is saved as
            // target.doc, then target.doc is resaved.
            converter.Config.UseConversionLibrary = true;

            converter.WriteTarget(rtfPath, targetPath);

            string readBack = Path.Combine(dir, "readback.rtf");
            // The target is read back through Word as RTF to check the text survived the library's
            // .doc.
            convert(targetPath, readBack, WdSaveFormatWrapper.wdFormatRTF);
            assertHoldsSourceText(File.ReadAllText(readBack));
            Assert.Equal(new[] { "Conversion library: saving bilingual.rtf as target.doc", "Conversion library: saving target.doc as target.doc" }, converter.ProgressMessages.Select(m => m.Message));
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void EachStep_UsesLibrary_WhenSettingsAskOrWordIsMissing(bool useLibrary, bool wordInstalled)
        {
            if (!wordInstalled)
                Environment.SetEnvironmentVariable("PATH", dir);
            var host = new RecordingHost(dir) { UseLibrary = useLibrary };
            var interop = new WordInteropOperations(host);

            Assert.Equal(wordInstalled, interop.IsWordInteropAvailable());
            interop.ResaveSourceAsDocx("a.doc");
            interop.SaveDocumentAsRTF("a.doc");
            interop.SaveExportedRtfAsDoc("b.rtf", "b.doc");
            interop.ResaveExportedDocument("b.doc");

            // In both cases all four steps go to the library, in the first because the host asks
            // and in the second because Word is missing. Only the missing-Word case warns, once
            // per step, giving 4.
            Assert.Equal(new[] { "docx a.doc", "rtf a.doc", "doc b.rtf b.doc", "resave b.doc" }, host.LibraryCalls);
            Assert.Equal(wordInstalled ? 0 : 4, host.Warnings.Count(w => w.Contains("Word is not available")));
        }

        [Fact]
        public void SaveDocumentAsRTF_UsesLibrary_WhenRtfIsNotToBeSavedWithWord()
        {
            // UseLibrary stays false, so only the RTF step moves to the library, and because Word
            // is present it gives no warning.
            var host = new RecordingHost(dir) { SaveRtfWithWord = false };

            new WordInteropOperations(host).SaveDocumentAsRTF("a.doc");

            Assert.Equal(new[] { "rtf a.doc" }, host.LibraryCalls);
            Assert.Empty(host.Warnings);
        }

        [Fact]
        public void ReleaseWordApp_QuitsTheWordStartedByAStep()
        {
            // Each running Word instance is counted by its temporary folder. The step must start
            // exactly one instance, and ReleaseWordApp must end it.
            Func<int> wordInstances = () => Directory.GetDirectories(Path.GetTempPath(), "wordstandin-*").Length;
            int before = wordInstances();
            var interop = new WordInteropOperations(new RecordingHost(dir));

            interop.SaveExportedRtfAsDoc(rtfPath, Path.Combine(dir, "word.doc"));
            Assert.True(File.Exists(Path.Combine(dir, "word.doc")));
            Assert.Equal(before + 1, wordInstances());

            interop.ReleaseWordApp();
            Assert.Equal(before, wordInstances());
            // A second release, with no instance left, must not throw.
            interop.ReleaseWordApp();
        }

        /// <summary>
        /// UseLibrary defaults to false and SaveRtfWithWord to true, so Word is used unless a test
        /// changes them. Library methods only record their arguments, and only warnings are kept
        /// from progress messages.
        /// </summary>
        private class RecordingHost : IWordInteropHost
        {
            public readonly List<string> LibraryCalls = new List<string>();
            public readonly List<string> Warnings = new List<string>();
            private readonly string folder;

            public RecordingHost(string folder)
            {
                this.folder = folder;
            }

            public bool UseLibrary { get; set; }
            public bool SaveRtfWithWord { get; set; } = true;
            public IDirectoryInfo TemporaryFolder => FileSystem.DirectoryInfo.New(folder);
            public string SegmentedFilePath => Path.Combine(folder, "segmented.rtf");
            public IFileSystem FileSystem { get; } = new FileSystem();
            public bool ShouldUseAspose() => UseLibrary;
            public object GetDocxFileFormat() => WdSaveFormatWrapper.wdFormatXMLDocument;

            public void AddProgressMessage(string message, bool isWarning)
            {
                if (isWarning)
                    Warnings.Add(message);
            }

            public void ResaveSourceAsDocxWithAspose(string filePath) => LibraryCalls.Add("docx " + filePath);
            public void ResaveExportedDocumentWithAspose(string targetPath) => LibraryCalls.Add("resave " + targetPath);
            public void SaveExportedRtfAsDocWithAspose(string tempRtfPath, string targetPath) => LibraryCalls.Add($"doc {tempRtfPath} {targetPath}");
            public void SaveDocumentAsRtfWithAspose(string filePath) => LibraryCalls.Add("rtf " + filePath);
        }
    }
}
