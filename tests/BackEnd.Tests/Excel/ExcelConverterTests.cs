/*
 * Runs the Excel converter's import and export on a copy of the test workbook, in a temp folder
 * made for each test. Import writes a working copy book.mrd, and optionally preview pages, into
 * the work folder and returns the segments. The tests then open the working copy or the exported
 * target through the interop wrapper to read cells, shapes and sheets. The shared converter setup
 * excludes cell A3 of the Prices sheet from import, and each test adds the filter options it
 * needs.
 */
using System;
using System.IO;
using System.Linq;
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.ExcelInteropWrappers;
using RentaZo.DocConverters.MSExcel;
using RentaZo.DocConverters.MSExcel.Interop;
using Xunit;

namespace BackEnd.Tests.Excel
{
    /// <summary>The Excel converter's jobs through the framework's driver, on the stand-in workbook Data/book.xlsx.</summary>
    public class ExcelConverterTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "xltest-" + Guid.NewGuid().ToString("N"));
        private readonly string book;
        private readonly string work;

        public ExcelConverterTests()
        {
            Directory.CreateDirectory(dir);
            book = Path.Combine(dir, "book.xlsx");
            work = Path.Combine(dir, "work");
            // Each test works on its own copy, so a test that edits the workbook leaves the source
            // file untouched.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Excel", "Data", "book.xlsx"), book);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        internal static MSExcelInteropConverter Converter()
        {
            var c = new MSExcelInteropConverter();
            c.filterConfig.ExcludedRangeList.Add(new MyRange("$A$3", "Prices"));
            return c;
        }

        internal static string[] Texts(ExSegmentCollection segments)
        {
            return segments.Select(s => s.Text).ToArray();
        }

        /// <summary>A cell of a sheet of a workbook file, read through the stand-in.</summary>
        internal static RangeWrapper Cell(string file, int sheet, string address)
        {
            // Every call opens the file in a new wrapper application, and the sheet index counts
            // from 1 as the tests use it.
            var app = new ApplicationClassWrapper();
            app.Workbooks.Open(file).Worksheets[sheet].Activate();
            return app.get_Range(address, address);
        }

        private static ExSegmentCollection Upper(ExSegmentCollection segments)
        {
            var result = new ExSegmentCollection();
            // In formulas, "*2" is replaced by "*3", and every other text is upper-cased; the test
            // texts keep their length when upper-cased, so the character formats still fit.
            result.AddRange(segments.Select(s => new ExSegment(s.Text.StartsWith("=") ? s.Text.Replace("*2", "*3") : s.Text.ToUpperInvariant(), s.SegmentParts, s.CharFormats)));
            return result;
        }

        [Fact]
        public void ImportGivesTextCellsAndShapeAndLabelsTheWorkingCopy()
        {
            // Short shape parts, each of which could be found again inside the label written before it.
            File.WriteAllText(book, File.ReadAllText(book).Replace("Sale today", "Sale\\n1\\n2"));
            var c = Converter();
            ExSegmentCollection segments = c.Import(book, work, false);

            Assert.Equal(new[] { "Sale", "1", "2", "Fresh bold apples", "Total", "Open daily", "Shop hours", "hours-1" }, Texts(segments));
            ExCharFormat bold = Assert.Single(segments[3].CharFormats);
            // Start counts from 0: "Fresh " takes positions 0 to 5, so the bold word starts at 6
            // and runs for 4 characters.
            Assert.Equal((ExCharFormatType.Bold, 6, 4), (bold.FormatType, bold.Start, bold.Length));
            // The workbook's protection is reported as a warning, not as a failure.
            Assert.Contains(c.ProgressMessages, m => m.IsWarning && m.Message == RentaZo.Common.RentaZoResourceManager.Instance.GetString("ExcelImport.DocumentProtected"));

            string mrd = Path.Combine(work, "book.mrd");
            // Labels follow segment order: the three shape parts come first, so the shape holds L1
            // to L3, and A1, the fourth text, holds L4.
            Assert.Equal("L4", Cell(mrd, 1, "A1").Value);
            Assert.Equal("L1\nL2\nL3", Cell(mrd, 1, "A1").Worksheet.Shapes[1].TextFrame.Characters(1, 0).Text);
            Assert.Equal("#0F0VVH;2;Prices!A3A3;Prices!C1C1;", Cell(mrd, 4, "A1").Value);
        }

        [Fact]
        public void ImportInANonInteractiveRunLabelsTheWorkingCopy()
        {
            // The flag is static and shared, so it is reset in finally for the tests that follow.
            Kilgray.Utils.AppDefines.RunningInNonInteractiveEnvironment = true;
            try
            {
                Assert.Equal(new[] { "Sale today", "Fresh bold apples", "Total", "Open daily", "Shop hours", "hours-1" }, Texts(Converter().Import(book, work, false)));
            }
            finally
            {
                Kilgray.Utils.AppDefines.RunningInNonInteractiveEnvironment = false;
            }
            // Here the shape is a single segment, so A1, the second text, is labelled L2.
            Assert.Equal("L2", Cell(Path.Combine(work, "book.mrd"), 1, "A1").Value);
        }

        [Fact]
        public void ImportWithPreviewWritesAPreviewPagePerSheet()
        {
            Converter().Import(book, work, true);

            string[] pages = Directory.GetFiles(Path.Combine(work, "book.preview"), "*.htmlp");
            // A preview page is written for each of the four sheets.
            Assert.Equal(4, pages.Length);
            Assert.Contains(pages, p => File.ReadAllText(p).Contains("<td>L2&#166;&#166;"));
            Assert.Equal("L2", Cell(Path.Combine(work, "book.mrd"), 1, "A1").Value);
        }

        [Fact]
        public void ExportAfterImportWritesTranslationsWithFormatsFormulaeSheetNamesAndVisibility()
        {
            MSExcelInteropConverter c = Converter();
            // With formulas, sheet names and hidden sheets included, the three sheet names come
            // first, followed by the cell texts and then the formula.
            c.filterConfig.IncludeFormulae = c.filterConfig.IncludeSheetNames = c.filterConfig.IncludeHiddenWorksheets = true;
            ExSegmentCollection segments = c.Import(book, work, false);
            Assert.Equal(new[] { "Prices", "Notes", "Secret", "Sale today", "Fresh bold apples", "Total", "=B1*2" }, Texts(segments).Take(7));

            string target = Path.Combine(dir, "target.xlsx");
            c.Export(Upper(segments), work, "book", target);

            RangeWrapper a1 = Cell(target, 1, "A1");
            Assert.Equal("FRESH BOLD APPLES", a1.Value);
            // GetCharacters counts from 1, so characters 7 to 10 are the bold word traced from the
            // imported start 6 and length 4, and the text around it stays plain.
            Assert.Equal(new object[] { false, true, false }, new[] { a1.GetCharacters(1, 6).Font.Bold, a1.GetCharacters(7, 4).Font.Bold, a1.GetCharacters(11, 7).Font.Bold });
            RangeWrapper b2 = Cell(target, 1, "B2");
            Assert.True(b2.HasFormula);
            Assert.Equal("=B1*3", b2.Formula);
            Assert.Equal("SALE TODAY", a1.Worksheet.Shapes[1].TextFrame.Characters(1, 0).Text);
            Assert.Equal(new[] { "PRICES", "NOTES", "SECRET" }, Cell(target, 1, "A1").Application.Worksheets.Select(w => w.Name));
            // The third sheet keeps its hidden state, while its text is still translated.
            Assert.Equal(XlSheetVisibilityWrapper.xlSheetHidden, Cell(target, 3, "A1").Worksheet.Visible);
            Assert.Equal("HIDDEN TEXT", Cell(target, 3, "A1").Value);
        }

        [Fact]
        public void CancelledImportDeletesTheWorkingCopy()
        {
            MSExcelInteropConverter c = Converter();
            c.Cancelled = true;

            // A cancelled import returns null and leaves no working copy behind.
            Assert.Null(c.Import(book, work, false));
            Assert.False(File.Exists(Path.Combine(work, "book.mrd")));
        }

        [Fact]
        public void CellGetsCommentAndContextFromTheirRuleCells()
        {
            MSExcelInteropConverter c = Converter();
            c.filterConfig.CommentType = CommentTypes.GeneralComment;
            c.filterConfig.GeneralComment = "B1";
            c.filterConfig.UseContextIDs = true;
            // The context rule covers A1 to A9 of Notes and takes its context from C1.
            c.filterConfig.AdvContextRules.Add(new MyRange("$A$1:$A$9", "Notes") { ContextCell = "$C$1" });
            ExSegmentCollection segments = c.Import(book, work, false);

            SegmentPartInfo info = segments.Single(s => s.Text == "Open daily").SegmentParts[0].Info;
            // The cell inside the rule's range gets its context from C1, and its structural
            // context carries the same value.
            Assert.Equal(("Shop hours", "hours-1", "hours-1"), (info.comment, info.context, info.structuralcontext));
            SegmentPartInfo other = segments.Single(s => s.Text == "Shop hours").SegmentParts[0].Info;
            // This segment's context stays empty, so the context rule does not reach it.
            Assert.Equal(("hours-1", ""), (other.comment, other.context));
        }
    }
}
