using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace RentaZo.DocConverters.MSExcel
{
	/// <summary>
	/// A rectangle of cells on a named sheet, with an optional comment cell and context cell.
	/// Addresses are A1 style: "$A$1", "$A$1:$D$9", or "$C$3$D$9" without the colon.
	/// </summary>
	public class MyRange
	{
		private static readonly Regex addressPattern = new Regex(@"^\$?([A-Za-z]+)\$?(\d+)(?::?\$?([A-Za-z]+)\$?(\d+))?$");
		private static readonly Regex cellPattern = new Regex(@"^(\$?)([A-Za-z]+)(\$?)(\d+)$");

		public string SheetName { get; }
		public string StartColumn { get; }
		public int StartRow { get; }
		public string EndColumn { get; }
		public int EndRow { get; }
		/// <summary>Where the comment (or context) of the range's first cell is; '$' parts are absolute, the others follow the cell.</summary>
		public string CommentCell { get; private set; }
		public string ContextCell { get; set; }

		public MyRange(string address, string sheetName)
		{
			Match m = addressPattern.Match(address);
			if (!m.Success)
				throw new ArgumentException("Not a cell range: " + address);
			SheetName = sheetName;
			StartColumn = m.Groups[1].Value.ToUpperInvariant();
			StartRow = int.Parse(m.Groups[2].Value);
			EndColumn = m.Groups[3].Success ? m.Groups[3].Value.ToUpperInvariant() : StartColumn;
			EndRow = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : StartRow;
		}

		/// <summary>The form the spec info stores: "Data!C3D9".</summary>
		public string ToString2()
		{
			return SheetName + "!" + StartColumn + StartRow + EndColumn + EndRow;
		}

		public static int Col2Num(string column)
		{
			int n = 0;
			foreach (char c in column.ToUpperInvariant())
				n = n * 26 + c - 'A' + 1;
			return n;
		}

		public static string Num2Col(int column)
		{
			string s = "";
			for (; column > 0; column = (column - 1) / 26)
				s = (char)('A' + (column - 1) % 26) + s;
			return s;
		}

		/// <summary>The first range of the list that holds the whole of range m on its sheet, or null.</summary>
		public static MyRange IsIncludedInAnyRange(ArrayList ranges, MyRange m)
		{
			if (ranges == null)
				return null;
			foreach (MyRange r in ranges)
			{
				if (string.Equals(r.SheetName, m.SheetName, StringComparison.OrdinalIgnoreCase)
					&& Col2Num(r.StartColumn) <= Col2Num(m.StartColumn) && Col2Num(m.EndColumn) <= Col2Num(r.EndColumn)
					&& r.StartRow <= m.StartRow && m.EndRow <= r.EndRow)
					return r;
			}
			return null;
		}

		public void AddCommentCell(string cell)
		{
			CommentCell = cell;
		}

		public string GetCommentForCell(MyRange cell)
		{
			return follow(CommentCell, cell);
		}

		public string GetContextForCell(MyRange cell)
		{
			return follow(ContextCell, cell);
		}

		/// <summary>
		/// The address of rule cell for the given cell: relative parts move by the cell's distance from the
		/// range's first cell. Example: range A1, rule "$B1", cell C5 gives "B5".
		/// </summary>
		private string follow(string rule, MyRange cell)
		{
			if (rule == null)
				return null;
			Match m = cellPattern.Match(rule);
			if (!m.Success)
				return null;
			int col = Col2Num(m.Groups[2].Value);
			int row = int.Parse(m.Groups[4].Value);
			if (m.Groups[1].Value == "")
				col += Col2Num(cell.StartColumn) - Col2Num(StartColumn);
			if (m.Groups[3].Value == "")
				row += cell.StartRow - StartRow;
			return col < 1 || row < 1 ? null : Num2Col(col) + row;
		}
	}
}
