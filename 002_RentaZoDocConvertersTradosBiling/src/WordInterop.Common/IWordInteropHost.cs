using System.IO.Abstractions;

namespace RentaZo.DocConverters.WordInterop.Common
{
    /// <summary>
    /// What WordInteropOperations needs from the converter it works for: settings, files, progress
    /// messages and the converter's own library-based steps.
    /// </summary>
    public interface IWordInteropHost
    {
        IDirectoryInfo TemporaryFolder { get; }
        string SegmentedFilePath { get; }
        bool SaveRtfWithWord { get; }
        IFileSystem FileSystem { get; }
        bool ShouldUseAspose();
        void AddProgressMessage(string message, bool isWarning);
        object GetDocxFileFormat();
        void ResaveSourceAsDocxWithAspose(string filePath);
        void ResaveExportedDocumentWithAspose(string targetPath);
        void SaveExportedRtfAsDocWithAspose(string tempRtfPath, string targetPath);
        void SaveDocumentAsRtfWithAspose(string filePath);
    }
}
