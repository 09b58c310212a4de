/*
 * Checks the Excel converter's helpers and import rules: the count-prefixed text form of range
 * lists and its parser, column letter and number conversion, sheet-aware range containment, the
 * reading direction of cells, skipping of protected sheets, the info sheet's cell and the
 * character buffer's escaping. The private range-list methods are reached by reflection, so
 * renaming them or changing their parameters breaks the first test at run time, not at build time.
 * Import tests work in a unique temp folder and delete it in finally, so a failing assertion still
 * cleans up.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using RentaZo.DocConverters.ExcelInteropWrappers;
using RentaZo.DocConverters.MSExcel;
using RentaZo.DocConverters.MSExcel.Interop;
using Xunit;

namespace BackEnd.Tests.Excel
{
    /// <summary>The rules the Excel converter's jobs rest on.</summary>
    public class ExcelRuleTests
    {
        [Fact]
        public void RangeListSurvivesTheSpecStringRoundTrip()
        {
            // RangeListToString is private static and is invoked with a null target; ReadRangeList
            // is a private instance method, so a new converter is built for each call, and its
            // second argument is passed as 0.
            Type t = typeof(MSExcelInteropConverter);
            Func<ArrayList, string> toString = l => (string)t.GetMethod("RangeListToString", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { l });
            Func<string, ArrayList> read = s => (ArrayList)t.GetMethod("ReadRangeList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MSExcelInteropConverter(), new object[] { s, 0 });
            // The second sheet name contains '!', the same character that separates sheet from
            // cells in the text, so the round trip also checks that such a name survives.
            var list = new ArrayList { new MyRange("$C$3:$D$9", "Data"), new MyRange("$AB$12", "Q!1") };

            string s1 = toString(list);
            // The text is the count, then for each range the sheet, '!', start cell and end cell
            // without '$', each ended by ';'; the single cell $AB$12 is written as AB12 twice.
            Assert.Equal("2;Data!C3D9;Q!1!AB12AB12;", s1);
            Assert.Equal(s1, toString(read(s1)));
            // A null list is written as a zero count, and reading a zero count gives an empty list
            // rather than null.
            Assert.Equal("0;", toString(null));
            Assert.Empty(read("0;"));
        }

        [Theory]
        [InlineData("Z", 26)]
        [InlineData("AZ", 52)]
        [InlineData("XFD", 16384)]
        public void ColumnLettersAndNumbersConvertBothWays(string letters, int number)
        {
            // Bijective base 26 with A as 1: AZ is 1×26 + 26 = 52, and XFD is 24×676 + 6×26 + 4 =
            // 16384.
            Assert.Equal(number, MyRange.Col2Num(letters));
            Assert.Equal(letters, MyRange.Num2Col(number));
        }

        [Fact]
        public void RangeIsIncludedOnlyWhollyInARangeOfItsSheet()
        {
            var rule = new MyRange("$B$2:$C$5", "Data");
            var rules = new ArrayList { new MyRange("$A$1", "Other"), rule, new MyRange("$A$1:$Z$99", "Data") };

            // Sheet names match ignoring case ("data" against "Data"), and the first containing
            // range in list order wins: $C$5 lies in both rule and rules[2], so rule is returned.
            Assert.Same(rule, MyRange.IsIncludedInAnyRange(rules, new MyRange("$C$5", "data")));
            // $B$2:$D$3 reaches column D, outside $B$2:$C$5, so only the large range at index 2
            // contains it.
            Assert.Same(rules[2], MyRange.IsIncludedInAnyRange(rules, new MyRange("$B$2:$D$3", "Data")));
            // No range of sheet "Third" exists, so the result is null even though the coordinates
            // fit; a null list also gives null.
            Assert.Null(MyRange.IsIncludedInAnyRange(rules, new MyRange("$B$2", "Third")));
            Assert.Null(MyRange.IsIncludedInAnyRange(null, rule));
        }

        /// <summary>The segment texts of a workbook given as JSON, imported by the converter.</summary>
        private static string ImportJson(string json, MSExcelInteropConverter c)
        {
            string folder = Path.Combine(Path.GetTempPath(), "xlrule-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The JSON is written as the whole content of the .xlsx-named file that Import reads.
            File.WriteAllText(Path.Combine(folder, "grid.xlsx"), json);
            try
            {
                // Texts collects the segment texts of the import result; joining them with spaces
                // gives the single string the tests compare.
                return string.Join(" ", ExcelConverterTests.Texts(c.Import(Path.Combine(folder, "grid.xlsx"), Path.Combine(folder, "work"), false)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData(LinearizationDirOptions.RowsLeftToRight, "a b c d")]
        [InlineData(LinearizationDirOptions.RowsRightToLeft, "b a d c")]
        [InlineData(LinearizationDirOptions.ColumnsLeftToRight, "a c b d")]
        [InlineData(LinearizationDirOptions.ColumnsRightToLeft, "b d a c")]
        public void CellsOfEverySheetAreReadInTheConfiguredDirection(LinearizationDirOptions dir, string order)
        {
            // A 2×2 grid with a and b in row 1 and c and d in row 2; ColumnsRightToLeft, for
            // example, reads column B top-down (b, d), then column A (a, c).
            string sheet = "{\"name\":\"S\",\"cells\":{\"A1\":{\"text\":\"a\"},\"B1\":{\"text\":\"b\"},\"A2\":{\"text\":\"c\"},\"B2\":{\"text\":\"d\"}}}";
            var c = new MSExcelInteropConverter();
            c.filterConfig.LinearizationDir = dir;

            // The second sheet is a copy renamed T, and its texts must follow the first sheet's in
            // the same order, so the direction applies to each sheet on its own.
            Assert.Equal(order + " " + order, ImportJson("{\"sheets\":[" + sheet + "," + sheet.Replace("\"S\"", "\"T\"") + "]}", c));
        }

        [Fact]
        public void ProtectedSheetIsSkippedWithAWarningAndTheNextSheetRead()
        {
            var c = new MSExcelInteropConverter();

            // Sheet B is marked protected; its text "locked" must be absent, while C is still read
            // after it.
            Assert.Equal("first third", ImportJson("{\"sheets\":[{\"name\":\"A\",\"cells\":{\"A1\":{\"text\":\"first\"}}},"
                + "{\"name\":\"B\",\"protected\":true,\"cells\":{\"A1\":{\"text\":\"locked\"}}},{\"name\":\"C\",\"cells\":{\"A1\":{\"text\":\"third\"}}}]}", c));
            // The warning is matched against the resource text, so a changed resource key breaks
            // the test while a reworded entry does not.
            Assert.Contains(c.ProgressMessages, m => m.IsWarning && m.Message == RentaZo.Common.RentaZoResourceManager.Instance.GetString("ExcelImport.DocumentProtected.Worksheet"));
        }

        [Fact]
        public void InfoSheetRecordsDirectionFormulaeSheetCountVisibilityAndExcludedRanges()
        {
            string folder = Path.Combine(Path.GetTempPath(), "xlrule-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "book.xlsx");
            // The workbook must exist under Excel/Data in the test output folder; the import runs
            // on a copy in the temp folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Excel", "Data", "book.xlsx"), file);
            MSExcelInteropConverter c = ExcelConverterTests.Converter();
            c.filterConfig.LinearizationDir = LinearizationDirOptions.ColumnsLeftToRight;
            c.filterConfig.IncludeFormulae = c.filterConfig.IncludeSheetNames = true;
            try
            {
                c.Import(file, Path.Combine(folder, "work"), false);
                // The info cell ends in the same count-prefixed range-list form that
                // RangeListToString writes (two ranges on sheet Prices); the token before the
                // first ';' must also match exactly for these filter settings.
                Assert.Equal("#2T3VVH;2;Prices!A3A3;Prices!C1C1;", ExcelConverterTests.Cell(Path.Combine(folder, "work", "book.mrd"), 4, "A1").Value);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CharBufferEscapesControlsCollapsesBreaksAndDropsReadControls()
        {
            // A null converter is passed; the buffer is exercised here without one.
            var b = new CharBuffer(null);
            foreach (char ch in "a\t\tb\r\n\uE033")
                b.AddChar(ch, false);

            // Eight reads: the two tabs yield one U+E033 U+E020 pair, CR LF yields one U+E033
            // U+E021 pair, and the literal U+E033 comes out doubled.
            Assert.Equal("a\uE033\uE020b\uE033\uE021\uE033\uE033", new string(Enumerable.Range(0, 8).Select(i => b.GetChar()).ToArray()));
            Assert.Equal(0, b.Count);
            // Retained items stay indexable after reading although Count is 0; as in the
            // PowerPoint buffer tests, GetIndexOfChar counts back from the last retained item.
            Assert.Equal(1, b.GetIndexOfChar(2));
            b.ClearBufferUntil(2);
            // Clearing up to that index leaves the literal U+E033 as the first retained item.
            Assert.Equal('\uE033', b[0].Char);
        }
    }
}
