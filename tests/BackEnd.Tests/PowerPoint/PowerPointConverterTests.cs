/*
 * Tests the PowerPoint converter end to end by importing a presentation into segments and then
 * reading back what it wrote through the interop wrappers. Each test reads back the labelled
 * working copy (.mrd), the preview pages or an exported target. Presentations come from
 * Data/deck.pptx, or `write` builds them from JSON shape fragments. `export` finds its working
 * copy by the input file's base name in the shared work folder, so a test must import before it
 * exports. Every instance gets a fresh temporary folder that Dispose removes with everything in
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Kilgray.Utils;
using RentaZo.Common;
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.MSPowerPoint.Interop;
using RentaZo.DocConverters.PowerPointInteropWrappers;
using Xunit;

namespace BackEnd.Tests.PowerPoint
{
    /// <summary>
    /// Imports and exports through the framework's driver and the PowerPoint converter, on
    /// presentations of the PowerPoint stand-in.
    /// </summary>
    public class PowerPointConverterTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance works in a
        /// folder no other run shares.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pptests-" + Guid.NewGuid().ToString("N"));

        public PowerPointConverterTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// CallerFilePath makes the compiler pass this source file's path, so the deck is found in
        /// the Data folder beside the test source whatever the working directory is.
        /// </summary>
        private static string deck([CallerFilePath] string source = "")
        {
            return Path.Combine(Path.GetDirectoryName(source), "Data", "deck.pptx");
        }

        /// <summary>
        /// Wraps comma-joined shape objects into a single slide under the given master. The default
        /// master has an empty footer and no shapes. The file is always named in.pptx, so a second
        /// call in the same test overwrites the first.
        /// </summary>
        private string write(string slidesJson, string master = "{\"name\":\"M\",\"footer\":\"\",\"shapes\":[]}")
        {
            string path = Path.Combine(dir, "in.pptx");
            File.WriteAllText(path, "{\"master\":" + master + ",\"slides\":[{\"shapes\":[" + slidesJson + "]}]}");
            return path;
        }

        /// <summary>
        /// IncludeSlideMaster is set before Import runs. A test may pass its own converter to reuse
        /// it across imports or to pass a subclass. Output goes to dir/work.
        /// </summary>
        private ExSegmentCollection import(string file, bool master = false, bool preview = false, MSPowerPointInteropConverter converter = null)
        {
            converter = converter ?? new MSPowerPointInteropConverter();
            converter.configuration.IncludeSlideMaster = master;
            return converter.Import(file, Path.Combine(dir, "work"), preview);
        }

        private string mrd(string file)
        {
            // The working copy is named after the input without its extension, e.g. deck.pptx
            // gives work/deck.mrd.
            return Path.Combine(dir, "work", Path.GetFileNameWithoutExtension(file) + ".mrd");
        }

        private static PresentationWrapper open(string path)
        {
            return new ApplicationClassWrapper().Presentations.Open(path, MsoTriStateWrapper.msoTrue, MsoTriStateWrapper.msoFalse, MsoTriStateWrapper.msoFalse);
        }

        private static TextRangeWrapper text(PresentationWrapper p, int slide, int shape)
        {
            // Slide and shape indices are 1-based, as the tests use 1 for the first slide and
            // shape.
            return p.Slides.Index(slide).Shapes.Item(shape).TextFrame.TextRange;
        }

        private static ExSegment segment(string text, string[] partIDs, int[] ends, params ExCharFormat[] formats)
        {
            // Pairs partIDs[i] with ends[i] as end offsets, so both arrays need the same length.
            // For example, "einszwei" with ends 4 and 8 gives parts "eins" and "zwei".
            return new ExSegment(text, partIDs.Select((id, i) => new ExSegmentPart(id, ends[i])).ToArray(), formats);
        }

        private string export(string file, ExSegment[] segments)
        {
            string target = Path.Combine(dir, "out.pptx");
            ExSegmentCollection collection = new ExSegmentCollection();
            collection.AddRange(segments);
            // Passing the base name lets the converter find work/<name>.mrd left by the earlier
            // import.
            new MSPowerPointInteropConverter().Export(collection, Path.Combine(dir, "work"), Path.GetFileNameWithoutExtension(file), target);
            return target;
        }

        [Fact]
        public void Import_GivesSegmentsInSlideOrder_FooterFirst_BoldMarked_LabelsInMrd()
        {
            // With the master included, the footer comes first and each segment gets one part,
            // numbered 1 to 9 in order.
            ExSegmentCollection segments = import(deck(), master: true);

            Assert.Equal(new[] { "ACME confidential", "Hello world", "Name", "Apple", "Price", "3 euros", "First item", "Second item", "Big sale" },
                segments.Select(s => s.Text));
            Assert.Equal(Enumerable.Range(1, 9).Select(i => i.ToString()), segments.Select(s => s.SegmentParts.Single().PartID));
            ExCharFormat bold = segments[1].CharFormats.Single();
            // Offset 6, length 5 in "Hello world" covers "world".
            Assert.Equal((ExCharFormatType.Bold, 6, 5), (bold.FormatType, bold.Start, bold.Length));
            PresentationWrapper p = open(mrd(deck()));
            // The master name gains a "TT;" prefix in the working copy. Shape 1 of slide 1 holds
            // L2 because L1 went to the footer.
            Assert.Equal("TT;Office Theme", p.SlideMaster.Name);
            Assert.Equal("L2", text(p, 1, 1).Text);
            Assert.Equal("L9", p.Slides.Index(2).Shapes.Item(2).TextEffect.Text);
        }

        [Fact]
        public void ImportWithPreview_WritesAPreviewPagePerSlide()
        {
            import(deck(), preview: true);

            // Pages are named slide plus four digits; ordinal sorting makes the comparison
            // independent of directory order.
            string[] pages = Directory.GetFiles(Path.Combine(dir, "work", "deck.preview")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "slide0001.htmlp", "slide0002.htmlp" }, pages);
            Assert.Contains("L1\uFFFD", File.ReadAllText(Path.Combine(dir, "work", "deck.preview", pages[0])));
            // Without the master, the footer is not numbered, so the first body shape gets L1.
            Assert.Equal("L1", text(open(mrd(deck())), 1, 1).Text);
        }

        [Fact]
        public void Export_PutsTranslationsInPlaceOfLabels_KeepingBold()
        {
            ExSegmentCollection source = import(deck(), master: true);
            string[] translations = { "ACME vertraulich", "Hallo Welt", "Name", "Apfel", "Preis", "3 Euro", "Erstens", "Zweitens", "Ausverkauf" };
            // Only the second segment gets bold: offset 6, length 4 covers "Welt" in "Hallo Welt".
            string target = export(deck(), source.Select((s, i) => segment(translations[i], new[] { s.SegmentParts[0].PartID }, new[] { translations[i].Length },
                i == 1 ? new[] { new ExCharFormat(ExCharFormatType.Bold) { Start = 6, Length = 4 } } : new ExCharFormat[0])).ToArray());

            PresentationWrapper p = open(target);
            // Export removes the prefix that import added to the master name.
            Assert.Equal("Office Theme", p.SlideMaster.Name);
            Assert.Equal("ACME vertraulich", p.SlideMaster.HeadersFooters.Footer.Text);
            Assert.Equal("Hallo Welt", text(p, 1, 1).Text);
            // Characters is 1-based, so zero-based offset 6 becomes character 7. Characters 1 to
            // 6, "Hallo ", stay plain.
            Assert.Equal(MsoTriStateWrapper.msoTrue, text(p, 1, 1).Characters(7, 4).Font.Bold);
            Assert.Equal(MsoTriStateWrapper.msoFalse, text(p, 1, 1).Characters(1, 6).Font.Bold);
            // Import gave Name, Apple, Price, so the table walk goes down columns: (1,1) Name,
            // (2,1) Apple, then (1,2) Price.
            Assert.Equal("Preis", p.Slides.Index(1).Shapes.Item(2).Table.Cell(1, 2).Shape.TextFrame.TextRange.Text);
            Assert.Equal("Zweitens", p.Slides.Index(2).Shapes.Item(1).GroupItems.Item(2).TextFrame.TextRange.Text);
            Assert.Equal("Ausverkauf", p.Slides.Index(2).Shapes.Item(2).TextEffect.Text);
        }

        [Fact]
        public void ImportInANonInteractiveRun_LabelsTheWorkingCopy_AndWritesThePreview()
        {
            string file = write("{\"runs\":[{\"text\":\"Body\"}]}");
            // The flag is static, so finally resets it even if the import throws.
            AppDefines.RunningInNonInteractiveEnvironment = true;
            try
            {
                Assert.Equal(new[] { "Body" }, import(file, preview: true).Select(s => s.Text));
            }
            finally
            {
                AppDefines.RunningInNonInteractiveEnvironment = false;
            }
            Assert.Equal("L1", text(open(mrd(file)), 1, 1).Text);
            Assert.True(File.Exists(Path.Combine(dir, "work", "in.preview", "slide0001.htmlp")));
        }

        [Fact]
        public void FailedPreview_IsReported_AndClosesThePresentation()
        {
            // A file where the preview folder should go makes the preview fail.
            Directory.CreateDirectory(Path.Combine(dir, "work"));
            // An empty file named deck.preview stops the preview folder from being created.
            File.WriteAllText(Path.Combine(dir, "work", "deck.preview"), "");
            MSPowerPointInteropConverter converter = new MSPowerPointInteropConverter();

            import(deck(), preview: true, converter: converter);

            // Only the message's start is compared, since the converter may append details after
            // the resource text.
            Assert.Contains(converter.ProgressMessages, m => m.IsWarning && m.Message.StartsWith(RentaZoResourceManager.Instance.GetString("DocConverters.CreatePreviewFilesError")));
            // The converter's next import opens its own file, not the presentation left over.
            Assert.Equal(new[] { "Body" }, import(write("{\"runs\":[{\"text\":\"Body\"}]}"), converter: converter).Select(s => s.Text));
        }

        /// <summary>
        /// The pre-increment means only the fifth GetNextChar call sets Cancelled to true; every
        /// other call sets it false. The import therefore has to notice the flag right after that
        /// call.
        /// </summary>
        private class CancellingConverter : MSPowerPointInteropConverter
        {
            private int read;

            public override char GetNextChar()
            {
                Cancelled = ++read == 5;
                return base.GetNextChar();
            }
        }

        [Fact]
        public void Cancel_EndsTheImport_AndDeletesTheMrd()
        {
            // A cancelled import returns null, keeps the work folder and removes the working copy.
            Assert.Null(import(deck(), converter: new CancellingConverter()));

            Assert.True(Directory.Exists(Path.Combine(dir, "work")));
            Assert.False(File.Exists(mrd(deck())));
        }

        [Fact]
        public void MixedRuns_GiveMarkersOnChanges_AndPartBreaksOnFontChanges()
        {
            // Shape 1 has runs plain "a", bold italic "bc", underlined "d" and "e" at size 30.
            // Shape 2 is italic "x", tab, "y".
            string file = write("{\"runs\":[{\"text\":\"a\"},{\"text\":\"bc\",\"bold\":true,\"italic\":true},{\"text\":\"d\",\"underline\":true},{\"text\":\"e\",\"size\":30}]}," +
                "{\"runs\":[{\"text\":\"x\\ty\",\"italic\":true}]}");

            ExSegmentCollection segments = import(file);

            Assert.Equal("abcde", segments[0].Text);
            // Offsets are zero-based: bold and italic at 1 for 2 cover "bc", underline at 3 for 1
            // covers "d". Sorting makes the check independent of emission order.
            Assert.Equal(new[] { (ExCharFormatType.Bold, 1, 2), (ExCharFormatType.Italic, 1, 2), (ExCharFormatType.Underline, 3, 1) },
                segments[0].CharFormats.Select(f => (f.FormatType, f.Start, f.Length)).OrderBy(f => f));
            // The size change adds no format but ends a part, giving "abcd" ending at 4 and "e"
            // ending at 5.
            Assert.Equal(new[] { 4, 5 }, segments[0].SegmentParts.Select(p => p.pos));
            Assert.Equal(new[] { (ExCharFormatType.Italic, 0, 2) }, segments[1].CharFormats.Select(f => (f.FormatType, f.Start, f.Length)));
            // The tab splits the text into parts "x" and "y", ending at 1 and 2. The segment text
            // is "xy", with italic spanning both.
            Assert.Equal(new[] { 1, 2 }, segments[1].SegmentParts.Select(p => p.pos));
            TextRangeWrapper first = text(open(mrd(file)), 1, 1);
            Assert.Equal("L1L2", first.Text);
            // The label L2 replacing "e" keeps the run's size 30 in characters 3 and 4.
            Assert.Equal(30f, first.Characters(3, 2).Font.Size);
        }

        [Fact]
        public void TextEffect_SearchGoesOnPastEachLabel_AndFromTheStartAfterAMiss()
        {
            string file = write("{\"type\":\"textEffect\",\"text\":\"Big\\rsale\\u000bnow\\u000b2\"}");

            Assert.Equal("Bigsalenow2", import(file).Single().Text);
            // The text effect yields one segment. In the working copy, "now" and "2" become L2 and
            // L3, while the \r-separated start stays as text.
            Assert.Equal("Big\rsale\vL2\vL3", open(mrd(file)).Slides.Index(1).Shapes.Item(1).TextEffect.Text);
        }

        [Fact]
        public void TableWalk_GoesDownColumns_AndSkipsMergedCells()
        {
            // A 2-by-3 table. Row 1 holds a, b and a cell merged left; row 2 holds a cell merged
            // up, c and d. Walking down columns and skipping merged cells gives a, b, c, d.
            string file = write("{\"type\":\"table\",\"cells\":[" +
                "[{\"runs\":[{\"text\":\"a\"}]},{\"runs\":[{\"text\":\"b\"}]},{\"merge\":\"left\"}]," +
                "[{\"merge\":\"up\"},{\"runs\":[{\"text\":\"c\"}]},{\"runs\":[{\"text\":\"d\"}]}]]}");

            Assert.Equal(new[] { "a", "b", "c", "d" }, import(file).Select(s => s.Text));
        }

        [Fact]
        public void MasterFlags_InTheMasterName_DecideWhatIsImportedAndExported()
        {
            string master = "{\"name\":\"M\",\"footer\":\"Foot\",\"shapes\":[{\"runs\":[{\"text\":\"Title\"}]}]}";
            string file = write("{\"runs\":[{\"text\":\"Body\"}]}", master);

            // Without the master, the master's footer and title are not imported, and the name
            // gets "FF;".
            Assert.Equal(new[] { "Body" }, import(file).Select(s => s.Text));
            Assert.Equal("FF;M", open(mrd(file)).SlideMaster.Name);
            string target = export(file, new[] { segment("Rumpf", new[] { "1" }, new[] { 5 }) });
            // Export restores the plain master name and the untouched footer, and puts the
            // translation in the body.
            Assert.Equal(("M", "Foot", "Rumpf"), (open(target).SlideMaster.Name, open(target).SlideMaster.HeadersFooters.Footer.Text, text(open(target), 1, 1).Text));

            // This overwrites in.pptx with an empty footer. Importing with the master then gives
            // the master's title shape before the body, and the prefix "FT;".
            file = write("{\"runs\":[{\"text\":\"Body\"}]}", master.Replace("Foot", ""));
            Assert.Equal(new[] { "Title", "Body" }, import(file, master: true).Select(s => s.Text));
            Assert.Equal("FT;M", open(mrd(file)).SlideMaster.Name);
        }

        [Fact]
        public void Export_GoesOnPastAnLWithoutDigits()
        {
            // "Lastsale" is not found across the \r, so the text effect keeps it before the label L2.
            string file = write("{\"type\":\"textEffect\",\"text\":\"Last\\rsale\\u000bnow\"}");
            import(file);
            // "Last" starts with an L not followed by digits, so export must read past it rather
            // than treat it as a label.
            Assert.Equal("Last\rsale\vL2", open(mrd(file)).Slides.Index(1).Shapes.Item(1).TextEffect.Text);

            // Part 1, "Schlussverkauf", ends at 14 and has no label in the copy, so its text does
            // not appear. Part 2, "jetzt", replaces L2.
            string target = export(file, new[] { segment("Schlussverkaufjetzt", new[] { "1", "2" }, new[] { 14, 19 }) });

            Assert.Equal("Last\rsale\vjetzt", open(target).Slides.Index(1).Shapes.Item(1).TextEffect.Text);
        }

        [Fact]
        public void Export_MatchesPartsToLabels_AndRemovesLabelsWithoutParts()
        {
            string file = write("{\"runs\":[{\"text\":\"one\\ttwo\"}]},{\"runs\":[{\"text\":\"three\"}]},{\"runs\":[{\"text\":\"four\"}]}");
            import(file);
            PresentationWrapper labelled = open(mrd(file));
            // The tab in shape 1 gives two labels, L1 and L2. Shapes 2 and 3 get L3 and L4.
            Assert.Equal(new[] { "L1\tL2", "L3", "L4" }, new[] { text(labelled, 1, 1).Text, text(labelled, 1, 2).Text, text(labelled, 1, 3).Text });

            string target = export(file, new[] { segment("einszwei", new[] { "1", "2" }, new[] { 4, 8 }), segment("vier", new[] { "4x" }, new[] { 4 }) });

            PresentationWrapper p = open(target);
            // No part is numbered 3, so label L3 is removed and shape 2 ends up empty. The part
            // with ID "4x" takes L4's place.
            Assert.Equal(new[] { "eins\tzwei", "", "vier" }, new[] { text(p, 1, 1).Text, text(p, 1, 2).Text, text(p, 1, 3).Text });
        }
    }
}
