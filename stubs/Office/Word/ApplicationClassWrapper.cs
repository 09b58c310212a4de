// Stand-in for Microsoft Word's Application object: each instance keeps a private LibreOffice profile, and
// documents are converted by handing them on to LibreOffice (soffice --headless --convert-to).
using System;
using System.Diagnostics;
using System.IO;

namespace RentaZo.DocConverters.WordInteropWrappers
{
    public class ApplicationClassWrapper
    {
        /// <summary>
        /// The LibreOffice command; Word counts as installed when it is on PATH.
        /// </summary>
        private const string Soffice = "soffice";

        private readonly string workFolder = Path.Combine(Path.GetTempPath(), "wordstandin-" + Guid.NewGuid().ToString("N"));

        public ApplicationClassWrapper()
        {
            Directory.CreateDirectory(workFolder);
            Documents = new DocumentsWrapper(this);
        }

        public DocumentsWrapper Documents { get; }

        public static bool IsInstalled()
        {
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                if (dir.Length > 0 && File.Exists(Path.Combine(dir, Soffice)))
                    return true;
            return false;
        }

        public void Quit(bool saveChanges)
        {
            // saveChanges is ignored and open documents are never saved, whereas Word's Quit saves
            // them when asked to.
            if (Directory.Exists(workFolder))
                Directory.Delete(workFolder, true);
        }

        internal string NewFolder()
        {
            string folder = Path.Combine(workFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal void Convert(string sourcePath, string targetPath, WdSaveFormatWrapper format)
        {
            string filter;
            switch (format)
            {
                case WdSaveFormatWrapper.wdFormatDocument: filter = "doc:MS Word 97"; break;
                case WdSaveFormatWrapper.wdFormatRTF: filter = "rtf:Rich Text Format"; break;
                case WdSaveFormatWrapper.wdFormatXMLDocument: filter = "docx:MS Word 2007 XML"; break;
                // Only these three formats convert here; Word's SaveAs2 also takes its other
                // WdSaveFormat values, which throw in this stub.
                default: throw new ArgumentException("Unsupported save format: " + format);
            }
            string outDir = NewFolder();
            var start = new ProcessStartInfo(Soffice,
                $"\"-env:UserInstallation={new Uri(Path.Combine(workFolder, "profile")).AbsoluteUri}\" --headless --convert-to \"{filter}\" --outdir \"{outDir}\" \"{sourcePath}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            string output;
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
            }
            string result = Path.Combine(outDir, Path.GetFileNameWithoutExtension(sourcePath) + "." + filter.Substring(0, filter.IndexOf(':')));
            if (!File.Exists(result))
                throw new IOException($"Could not save {sourcePath} as {format}: {output.Trim()}");
            if (File.Exists(targetPath))
                File.Delete(targetPath);
            File.Move(result, targetPath);
            Directory.Delete(outDir, true);
        }
    }
}
