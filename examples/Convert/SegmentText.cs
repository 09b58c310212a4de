/*
 * Converts segments to lines of tagged text and back. Format writes a span of a segment's text
 * with b, i and u tags wherever its character formats switch on or off. Parse rebuilds segments
 * from such lines, splitting parts at tabs and giving them the import's part IDs. SaveImport and
 * LoadImport keep convert.txt in the work directory: two header lines, then one line of
 * space-separated part IDs per segment. Translated line i is therefore paired with segment i by
 * position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RentaZo.DocConverterFramework.Sdk;

namespace Convert
{
    /// <summary>
    /// Segments as lines of text: &lt;b&gt; &lt;i&gt; &lt;u&gt; mark formats, a tab separates parts. The import
    /// leaves workdir/convert.txt (extension and options, working file name, each segment's part
    /// IDs) for the export.
    /// </summary>
    internal static class SegmentText
    {
        /// <summary>
        /// Position t in this array is matched against each character format's type cast to int.
        /// </summary>
        private static readonly string[] tags = { "b", "i", "u" };

        /// <summary>The text from start to end with format tags.</summary>
        public static string Format(ExSegment s, int start, int end)
        {
            StringBuilder text = new StringBuilder();
            bool[] on = new bool[3];
            // pos runs one past the span so that formats still on get closed. For text "abc" with
            // bold at 1 for length 1, start 0 and end 3, the result is "a<b>b</b>c".
            for (int pos = start; pos <= end; pos++)
            {
                for (int t = 0; t < 3; t++)
                {
                    // Tags switch in b, i, u order at each position, so overlapping formats can
                    // give tags that are not nested; Parse reads each kind on its own.
                    bool now = pos < end && s.CharFormats.Any(f => (int)f.FormatType == t && f.Start <= pos && pos < f.Start + f.Length);
                    if (now != on[t])
                    {
                        text.Append(now ? "<" + tags[t] + ">" : "</" + tags[t] + ">");
                        on[t] = now;
                    }
                }
                if (pos < end)
                {
                    text.Append(s.Text[pos]);
                }
            }
            return text.ToString();
        }

        /// <summary>Segment i from line i, its parts (split by tabs) taking the IDs of the import's parts.</summary>
        public static ExSegmentCollection Parse(string[] lines, List<string[]> partIDs)
        {
            // Extra translated lines are ignored; too few lines is an error.
            if (lines.Length < partIDs.Count)
            {
                throw new InvalidDataException(string.Format("{0} translations for {1} segments.", lines.Length, partIDs.Count));
            }
            ExSegmentCollection segments = new ExSegmentCollection();
            for (int i = 0; i < partIDs.Count; i++)
            {
                StringBuilder text = new StringBuilder();
                List<ExSegmentPart> parts = new List<ExSegmentPart>();
                List<ExCharFormat> formats = new List<ExCharFormat>();
                int[] open = { -1, -1, -1 };
                string line = lines[i];
                for (int c = 0; c < line.Length; c++)
                {
                    int t = Array.FindIndex(tags, tag => string.CompareOrdinal(line, c, "<" + tag + ">", 0, 3) == 0 || string.CompareOrdinal(line, c, "</" + tag + ">", 0, 4) == 0);
                    if (t >= 0)
                    {
                        bool closing = line[c + 1] == '/';
                        if (closing)
                        {
                            // A closing tag with nothing open adds nothing, since addFormat drops
                            // a start of -1. Reopening a kind that is already open moves its
                            // start.
                            addFormat(formats, t, open[t], text.Length);
                        }
                        open[t] = closing ? -1 : text.Length;
                        // Skips the rest of the tag; the loop's increment takes its last
                        // character.
                        c += closing ? 3 : 2;
                    }
                    else if (line[c] == '\t' && parts.Count < partIDs[i].Length - 1)
                    {
                        // A part is recorded when it closes, with the text length reached so far.
                        // For IDs p0, p1 and the line "ab", a tab, "cd", p0 gets 2 here and p1
                        // gets 4 in the loop below.
                        parts.Add(new ExSegmentPart(partIDs[i][parts.Count], text.Length));
                    }
                    else
                    {
                        text.Append(line[c]);
                    }
                }
                // Tags left open run to the end of the text.
                for (int t = 0; t < 3; t++)
                {
                    addFormat(formats, t, open[t], text.Length);
                }
                while (parts.Count < partIDs[i].Length)
                {
                    parts.Add(new ExSegmentPart(partIDs[i][parts.Count], text.Length));
                }
                segments.Add(new ExSegment(text.ToString(), parts.ToArray(), formats.ToArray()));
            }
            return segments;
        }

        private static void addFormat(List<ExCharFormat> formats, int type, int start, int end)
        {
            if (start >= 0 && end > start)
            {
                formats.Add(new ExCharFormat((ExCharFormatType)type) { Start = start, Length = end - start });
            }
        }

        public static void SaveImport(string workDir, string extensionAndFlags, string workingFileName, ExSegmentCollection segments)
        {
            File.WriteAllLines(Path.Combine(workDir, "convert.txt"), new[] { extensionAndFlags, workingFileName }
                .Concat(segments.Select(s => string.Join(" ", s.SegmentParts.Select(p => p.PartID)))));
        }

        public static void LoadImport(string workDir, out string extensionAndFlags, out string workingFileName, out List<string[]> partIDs)
        {
            string[] lines = File.ReadAllLines(Path.Combine(workDir, "convert.txt"));
            extensionAndFlags = lines[0];
            workingFileName = lines[1];
            partIDs = lines.Skip(2).Select(l => l.Split(' ')).ToList();
        }
    }
}
