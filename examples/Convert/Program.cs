/*
 * Command-line entry point that picks a converter by file extension. It either imports a document
 * and prints each segment and part, or exports translations back to a target. Import saves the
 * extension, flags, working file name and part IDs into the working directory through
 * SegmentText.SaveImport. Export reads them back with LoadImport, so it needs an earlier import
 * into the same directory and rebuilds the converter with the same flags. Converter messages go to
 * standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RentaZo.DocConverterFramework.Sdk;

namespace Convert
{
    /// <summary>
    /// Convert import &lt;file&gt; &lt;workdir&gt; [--preview] [--master]: imports a document into segments and
    /// prints them. Convert export &lt;workdir&gt; &lt;translations.txt&gt; &lt;target&gt;: writes the target from
    /// one translation a line (parts split by tabs, &lt;b&gt; &lt;i&gt; &lt;u&gt; for formats).
    /// </summary>
    internal static class Program
    {
        /// <summary>The converter for a document's extension; flags are the import's options.</summary>
        private static CharacterBasedConverterBase CreateConverter(string extension, ICollection<string> flags)
        {
            // Matching ignores case, so ".XLSX" picks Excel. Any other extension, including the
            // empty one of a file without an extension, throws, and Main returns 1.
            switch (extension.ToLowerInvariant())
            {
                case ".pptx":
                case ".ppt":
                    return PowerPoint.Create(flags);
                case ".xlsx":
                case ".xls":
                    return Excel.Create(flags);
                default:
                    throw new ArgumentException("No converter for " + extension + " files.");
            }
        }

        private static int Main(string[] args)
        {
            try
            {
                switch (args.FirstOrDefault())
                {
                    // Import needs the file and the working directory, and everything after them
                    // is passed on as flags. Export needs exactly three arguments; any other count
                    // prints the usage and returns 2.
                    case "import" when args.Length >= 3:
                        return import(args[1], args[2], args.Skip(3).ToList());
                    case "export" when args.Length == 4:
                        return export(args[1], args[2], args[3]);
                    case "trados-prepare": case "trados-finish": return Trados.Run(args);
                    default:
                        Console.Error.WriteLine("usage: Convert import <file> <workdir> [--preview] [--master]\n       Convert export <workdir> <translations.txt> <target>");
                        return 2;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one inside a converter, is reported by its message only
                // and gives exit code 1.
                Console.Error.WriteLine("error: " + ex.Message);
                return 1;
            }
        }

        private static int import(string file, string workDir, List<string> flags)
        {
            string extension = Path.GetExtension(file);
            CharacterBasedConverterBase converter = CreateConverter(extension, flags);
            ExSegmentCollection segments = converter.Import(Path.GetFullPath(file), Path.GetFullPath(workDir), flags.Contains("--preview"));
            printMessages(converter);
            for (int i = 0; i < segments.Count; i++)
            {
                ExSegment s = segments[i];
                Console.WriteLine("Segment {0}: {1}", i + 1, SegmentText.Format(s, 0, s.Text.Length));
                for (int k = 0; k < s.SegmentParts.Length; k++)
                {
                    // A part runs from the previous part's end to its own pos. For example, parts
                    // ending at 5 and 12 print as [0-5] and [5-12].
                    int start = k == 0 ? 0 : s.SegmentParts[k - 1].pos;
                    SegmentPartInfo info = s.SegmentParts[k].Info;
                    Console.WriteLine("  L{0} [{1}-{2}] {3}{4}", s.SegmentParts[k].PartID, start, s.SegmentParts[k].pos, SegmentText.Format(s, start, s.SegmentParts[k].pos),
                        info == null ? "" : "  (" + info.structuralcontext + (info.comment != null ? "; comment: " + info.comment : "") + ")");
                }
            }
            // The extension comes first so that export can split it off. The flags are joined with
            // single spaces, and export splits them back on those spaces.
            SegmentText.SaveImport(workDir, extension + " " + string.Join(" ", flags), Path.GetFileNameWithoutExtension(file), segments);
            return 0;
        }

        private static int export(string workDir, string translationsFile, string target)
        {
            SegmentText.LoadImport(workDir, out string extensionAndFlags, out string workingFileName, out List<string[]> partIDs);
            // With no flags the saved text is ".xlsx " with a trailing space, so the list becomes
            // [".xlsx", ""]. The empty entry matches no flag.
            List<string> flags = extensionAndFlags.Split(' ').ToList();
            CharacterBasedConverterBase converter = CreateConverter(flags[0], flags.Skip(1).ToList());
            ExSegmentCollection translated = SegmentText.Parse(File.ReadAllLines(translationsFile), partIDs);
            converter.Export(translated, Path.GetFullPath(workDir), workingFileName, Path.GetFullPath(target));
            printMessages(converter);
            Console.WriteLine("Wrote {0} ({1} segments).", target, translated.Count);
            return 0;
        }

        internal static void printMessages(CharacterBasedConverterBase converter)
        {
            foreach (var m in converter.ProgressMessages)
            {
                // Warnings get a prefix so that they stand apart from plain progress messages.
                Console.Error.WriteLine((m.IsWarning ? "warning: " : "") + m.Message);
            }
        }
    }
}
