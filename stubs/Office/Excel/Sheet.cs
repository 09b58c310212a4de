// Stands in for Excel's worksheets, cells and ranges, and its shapes with their text frames: the objects the
// Excel converter walks. The same sheet, cell or text frame is always answered with the same object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace RentaZo.DocConverters.ExcelInteropWrappers
{
    /// <summary>A 1-based collection (worksheets, shapes, group items, areas, rows).</summary>
    public class ItemsWrapper<T> : IEnumerable<T> where T : class
    {
        internal readonly List<T> list;

        internal ItemsWrapper(List<T> list) { this.list = list; }

        public int Count { get { return list.Count; } }

        /// <summary>
        /// An index outside 1 to Count gives null in this stub, whereas Excel raises an error.
        /// </summary>
        public T this[int index] { get { return index >= 1 && index <= list.Count ? list[index - 1] : null; } }

        public IEnumerator<T> GetEnumerator() { return list.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The worksheets of a workbook.</summary>
    public class SheetsWrapper : ItemsWrapper<WorksheetWrapper>
    {
        private readonly WorkbookWrapper book;

        internal SheetsWrapper(WorkbookWrapper book) : base(book.sheets) { this.book = book; }

        /// <summary>Adds a sheet before the given sheet, or after it when only After is a sheet.</summary>
        public WorksheetWrapper Add(object Before, object After, object Count, object Type)
        {
            var sheet = new WorksheetWrapper(book, "Sheet" + (list.Count + 1));
            // With neither Before nor After a sheet, the new sheet goes last here, whereas Excel
            // puts it before the active sheet. Count and Type are ignored, so exactly one plain
            // worksheet is added.
            int at = Before is WorksheetWrapper ? list.IndexOf((WorksheetWrapper)Before)
                : After is WorksheetWrapper ? list.IndexOf((WorksheetWrapper)After) + 1 : list.Count;
            list.Insert(at, sheet);
            book.active = sheet;
            sheet.Touch();
            return sheet;
        }
    }

    public class WorksheetWrapper
    {
        internal WorkbookWrapper book;
        internal bool protectedSheet;
        internal readonly Dictionary<string, RangeWrapper> cells = new Dictionary<string, RangeWrapper>();
        internal readonly List<ShapeWrapper> shapes = new List<ShapeWrapper>();
        private string name;
        private XlSheetVisibilityWrapper visible = XlSheetVisibilityWrapper.xlSheetVisible;

        internal WorksheetWrapper(WorkbookWrapper book, string name)
        {
            this.book = book;
            this.name = name;
        }

        internal void Touch() { book.Saved = false; }

        public string Name
        {
            get { return name; }
            set
            {
                // Unlike Excel, a name already used by another sheet of the workbook is accepted.
                if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny("[]:*?/\\".ToCharArray()) >= 0)
                    throw new COMException("Invalid sheet name.");
                name = value;
                Touch();
            }
        }

        public XlSheetVisibilityWrapper Visible
        {
            get { return visible; }
            set { visible = value; Touch(); }
        }

        /// <summary>Makes this the active sheet; a protected sheet stays inactive.</summary>
        public void Activate()
        {
            // Excel activates a protected sheet like any other; this stub leaves the active sheet
            // unchanged.
            if (!protectedSheet)
                book.active = this;
        }

        public void Delete()
        {
            // Deleting the only remaining sheet succeeds here and leaves no active sheet, whereas
            // Excel refuses to delete it.
            book.sheets.Remove(this);
            if (book.active == this)
                book.active = book.sheets.FirstOrDefault();
            Touch();
        }

        public ItemsWrapper<ShapeWrapper> Shapes { get { return new ItemsWrapper<ShapeWrapper>(shapes); } }

        /// <summary>From the first to the last cell holding a value or formula ($A$1 on an empty sheet).</summary>
        public RangeWrapper UsedRange
        {
            get
            {
                // Excel's used range also counts cells that only carry formatting; here only
                // values and formulas count.
                var used = cells.Values.Where(c => c.Value != null || c.HasFormula).ToList();
                if (used.Count == 0)
                    return Range(1, 1, 1, 1);
                return Range(used.Min(c => c.r1), used.Min(c => c.c1), used.Max(c => c.r1), used.Max(c => c.c1));
            }
        }

        internal RangeWrapper Range(int r1, int c1, int r2, int c2)
        {
            if (r1 != r2 || c1 != c2)
                return new RangeWrapper(this, r1, c1, r2, c2);
            string key = RangeWrapper.ColumnName(c1) + r1;
            RangeWrapper cell;
            if (!cells.TryGetValue(key, out cell))
                cells[key] = cell = new RangeWrapper(this, r1, c1, r1, c1);
            return cell;
        }

        internal RangeWrapper Range(string cell1, string cell2)
        {
            int r1, c1, r2, c2;
            RangeWrapper.Parse(cell1, out r1, out c1);
            RangeWrapper.Parse(cell2 ?? cell1, out r2, out c2);
            return Range(Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
        }
    }

    /// <summary>A cell, or a rectangle of cells (whose Value is a 1-based object[,]).</summary>
    public class RangeWrapper
    {
        internal readonly WorksheetWrapper sheet;
        internal readonly int r1, c1, r2, c2;
        internal readonly TextBody body = new TextBody();
        internal double? number;
        internal string formula;

        internal RangeWrapper(WorksheetWrapper sheet, int r1, int c1, int r2, int c2)
        {
            this.sheet = sheet;
            this.r1 = r1; this.c1 = c1; this.r2 = r2; this.c2 = c2;
            body.Sheet = sheet;
        }

        internal static string ColumnName(int col)
        {
            string s = "";
            for (; col > 0; col = (col - 1) / 26)
                s = (char)('A' + (col - 1) % 26) + s;
            return s;
        }

        internal static void Parse(string address, out int row, out int col)
        {
            Match m = Regex.Match(address, @"^\$?([A-Za-z]+)\$?(\d+)$");
            if (!m.Success)
                throw new COMException("Invalid cell address: " + address);
            col = m.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            row = int.Parse(m.Groups[2].Value);
        }

        private bool isCell { get { return r1 == r2 && c1 == c2; } }

        private void check()
        {
            if (body.Protected)
                throw new COMException("The cell is protected.");
            sheet.Touch();
        }

        public object Value
        {
            get
            {
                if (!isCell)
                {
                    var values = (object[,])Array.CreateInstance(typeof(object), new[] { r2 - r1 + 1, c2 - c1 + 1 }, new[] { 1, 1 });
                    for (int r = r1; r <= r2; r++)
                        for (int c = c1; c <= c2; c++)
                        {
                            RangeWrapper cell;
                            if (sheet.cells.TryGetValue(ColumnName(c) + r, out cell))
                                values[r - r1 + 1, c - c1 + 1] = cell.Value;
                        }
                    return values;
                }
                if (number != null)
                    return number.Value;
                return body.Text == "" ? null : body.Text;
            }
            set
            {
                // On a range of several cells, the value goes into this unstored range object, so
                // no cell changes, whereas Excel writes the value into every cell.
                check();
                formula = null;
                number = null;
                string s = value as string;
                if (value != null && s == null)
                    number = Convert.ToDouble(value);
                else if (s != null && s.StartsWith("="))
                    formula = s;
                else if (s != null && s.StartsWith("'"))
                    s = s.Substring(1);
                body.Set(number == null && formula == null ? s : "");
            }
        }

        /// <summary>The formula, or the constant as entered. Setting text starting with '=' makes a formula.</summary>
        public string Formula
        {
            get { return formula ?? (number != null ? number.Value.ToString() : body.Text); }
            set { Value = value; }
        }

        public bool HasFormula { get { return formula != null; } }

        public string Text { get { return Value == null ? "" : Value.ToString(); } }

        public string GetAddress(XlReferenceStyleWrapper ReferenceStyle = XlReferenceStyleWrapper.xlA1)
        {
            string a = "$" + ColumnName(c1) + "$" + r1;
            return isCell ? a : a + ":$" + ColumnName(c2) + "$" + r2;
        }

        public CharactersWrapper GetCharacters(int Start, int Length)
        {
            return new CharactersWrapper(body, Start, Length);
        }

        public WorksheetWrapper Worksheet { get { return sheet; } }

        public ApplicationClassWrapper Application { get { return sheet.book.app; } }

        public int Row { get { return r1; } }

        public int Column { get { return c1; } }

        public ItemsWrapper<RangeWrapper> Areas { get { return new ItemsWrapper<RangeWrapper>(new List<RangeWrapper> { this }); } }

        public ItemsWrapper<RangeWrapper> Rows
        {
            get { return new ItemsWrapper<RangeWrapper>(Enumerable.Range(r1, r2 - r1 + 1).Select(r => sheet.Range(r, c1, r, c2)).ToList()); }
        }
    }

    /// <summary>A shape; a group has group items and an empty text frame.</summary>
    public class ShapeWrapper
    {
        internal string name;
        internal bool hidden;
        internal double width, height;
        internal List<ShapeWrapper> items;
        internal readonly TextFrameWrapper frame = new TextFrameWrapper();

        public TextFrameWrapper TextFrame { get { return frame; } }

        public MsoTriStateWrapper Visible { get { return hidden ? MsoTriStateWrapper.msoFalse : MsoTriStateWrapper.msoTrue; } }

        public double Width { get { return width; } }

        public double Height { get { return height; } }

        /// <summary>The members of a group; like Excel, a shape that is no group throws.</summary>
        public ItemsWrapper<ShapeWrapper> GroupItems
        {
            get
            {
                if (items == null)
                    throw new COMException("This member can only be accessed for a group.");
                return new ItemsWrapper<ShapeWrapper>(items);
            }
        }
    }

    public class TextFrameWrapper
    {
        internal readonly TextBody body = new TextBody { IsShape = true };

        public CharactersWrapper Characters(int Start, int Length)
        {
            return new CharactersWrapper(body, Start, Length);
        }
    }
}
