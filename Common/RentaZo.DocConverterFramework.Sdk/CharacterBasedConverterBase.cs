using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Text;
using System.Text.RegularExpressions;
using RentaZo.CoreStructures;

namespace RentaZo.DocConverterFramework.Sdk
{
    /// <summary>
    /// Base of the converters that hand a document over character by character. Import: the
    /// converter opens the document, returns its text through GetNextChar with control codes
    /// between, and replaces each segment part in its working copy by the label it is given.
    /// Export: the converter gets the translated segments and writes the target.
    /// </summary>
    public abstract class CharacterBasedConverterBase
    {
        /// <summary>Sent before every control code; sent twice, it is a literal text char.</summary>
        public const char ControlEscape = '\uE033';
        public const char BoldOn = '\uE000';
        public const char SegmentPartBreak = '\uE020';
        public const char SegmentBreak = '\uE021';

        protected string workingDirectory;
        protected string workingFileName;
        protected bool createPreview;
        protected bool stringIDBasedContext;

        public bool Cancelled { get; set; }

        public int ProgressN { get; set; }

        public int MaxProgress { get; set; }

        public IFileSystem FileSystem { get; set; } = new System.IO.Abstractions.FileSystem();

        /// <summary>Messages for the progress dialog, in the order given.</summary>
        public List<(string Message, bool IsWarning)> ProgressMessages { get; } = new List<(string Message, bool IsWarning)>();

        public void AddMessageToProgressDlg(string message, bool isWarning)
        {
            ProgressMessages.Add((message, isWarning));
        }

        /// <summary>
        /// Imports filePath: returns its segments, each part labelled L1, L2, ... in document order
        /// in the converter's working copy (workingDirectory/name). Returns null when cancelled.
        /// </summary>
        public ExSegmentCollection Import(string filePath, string workingDirectory, bool createPreview)
        {
            this.workingDirectory = workingDirectory;
            this.workingFileName = Path.GetFileNameWithoutExtension(filePath);
            this.createPreview = createPreview;
            ExSegmentCollection segments = new ExSegmentCollection();
            StringBuilder text = new StringBuilder();
            List<ExSegmentPart> parts = new List<ExSegmentPart>();
            List<ExCharFormat> formats = new List<ExCharFormat>();
            Dictionary<ExCharFormatType, int> open = new Dictionary<ExCharFormatType, int>();
            int label = 0;
            try
            {
                OpenDocument(filePath, new ImportTask());
                for (char c = GetNextChar(); c != '\0'; c = GetNextChar())
                {
                    if (c == ControlEscape && (c = GetNextChar()) != ControlEscape)
                    {
                        if (c == '\0')
                        {
                            break;
                        }
                        if (c >= BoldOn && c <= '\uE005')
                        {
                            ExCharFormatType type = (ExCharFormatType)((c - BoldOn) / 2);
                            if ((c - BoldOn) % 2 == 0)
                            {
                                open[type] = text.Length;
                            }
                            else if (open.TryGetValue(type, out int start))
                            {
                                addFormat(formats, type, start, text.Length);
                                open.Remove(type);
                            }
                        }
                        if (c == SegmentPartBreak || c == SegmentBreak)
                        {
                            int start = parts.Count == 0 ? 0 : parts[parts.Count - 1].pos;
                            if (text.Length > start)
                            {
                                label++;
                                SegmentPartInfo info = ReplaceCurrentSegmentPartWithID("L" + label, text.Length - start, 0);
                                parts.Add(new ExSegmentPart(label.ToString(), text.Length) { Info = info });
                            }
                        }
                        if (c == SegmentBreak && parts.Count > 0)
                        {
                            // A format still open goes on in the next segment.
                            foreach (ExCharFormatType type in new List<ExCharFormatType>(open.Keys))
                            {
                                addFormat(formats, type, open[type], text.Length);
                                open[type] = 0;
                            }
                            segments.Add(new ExSegment(text.ToString(), parts.ToArray(), formats.ToArray()));
                            text.Clear();
                            parts.Clear();
                            formats.Clear();
                        }
                        continue;
                    }
                    text.Append(c);
                }
                if (Cancelled)
                {
                    return null;
                }
                ImportFinished();
            }
            catch
            {
                CleanupAfterException();
                throw;
            }
            return segments;
        }

        private static void addFormat(List<ExCharFormat> formats, ExCharFormatType type, int start, int end)
        {
            if (end > start)
            {
                formats.Add(new ExCharFormat(type) { Start = start, Length = end - start });
            }
        }

        /// <summary>
        /// Exports the translated segments (same parts as imported) from the working copy
        /// workingDirectory/workingFileName to targetPath.
        /// </summary>
        public void Export(ExSegmentCollection translated, string workingDirectory, string workingFileName, string targetPath)
        {
            this.workingDirectory = workingDirectory;
            this.workingFileName = workingFileName;
            ExportDocument(translated, new ExTranslationStatusCollection(), targetPath, new DocumentExportInfo());
        }

        public virtual void OpenDocument(string filePath, ImportTask importTask)
        {
            throw new DocFormatNotSupportedException();
        }

        public virtual char GetNextChar()
        {
            throw new DocFormatNotSupportedException();
        }

        protected virtual SegmentPartInfo ReplaceCurrentSegmentPartWithID(string segmentPartStringID, int length, int offset)
        {
            throw new DocFormatNotSupportedException();
        }

        public virtual void ImportFinished()
        {
        }

        public virtual void CleanupAfterException()
        {
        }

        public virtual void Cancel()
        {
            Cancelled = true;
        }

        public virtual ExITag FillTag(ExITag tagToBeFilled)
        {
            return tagToBeFilled;
        }

        public virtual void ExportDocument(ExSegmentCollection segmentedText, ExTranslationStatusCollection status, string targetPath, DocumentExportInfo docExportInfo, List<TranslationRowImpl> rows = null)
        {
            throw new DocFormatNotSupportedException();
        }

        /// <summary>
        /// The encoding of a text file: from its byte order mark, else from a charset it declares,
        /// else UTF-8.
        /// </summary>
        protected Encoding DetectEncoding(string filePath)
        {
            byte[] bytes = FileSystem.File.ReadAllBytes(filePath);
            if (bytes.Length >= 2 && (bytes[0] == 0xFF && bytes[1] == 0xFE || bytes[0] == 0xFE && bytes[1] == 0xFF))
            {
                return bytes[0] == 0xFF ? Encoding.Unicode : Encoding.BigEndianUnicode;
            }
            Match m = Regex.Match(Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 1024)), "charset=[\"']?([-\\w]+)", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                try
                {
                    return Encoding.GetEncoding(m.Groups[1].Value);
                }
                catch (ArgumentException)
                {
                }
            }
            return Encoding.UTF8;
        }

        /// <summary>
        /// Writes the preview page dstHtmlp (UTF-8) from the HTML page srcHtml: links into the
        /// page's resource folder relUrlBase point beside the page, where the resources are moved.
        /// </summary>
        protected void Convert2Htmlp(string srcHtml, string dstHtmlp, Encoding enc, SourceType type, string relUrlBase, float progressFrom, float progressTo, object context)
        {
            string html = FileSystem.File.ReadAllText(srcHtml, enc);
            if (!string.IsNullOrEmpty(relUrlBase))
            {
                html = html.Replace(relUrlBase, "");
            }
            FileSystem.File.WriteAllText(dstHtmlp, html, Encoding.UTF8);
            ProgressN = (int)progressTo;
        }
    }
}
