/*
 * Converts Excel workbooks through Excel automation. On import, the source is opened read-only in
 * one Excel instance, saved as an intermediate .mrd workbook and opened writable in a second
 * instance; its text shapes and cells are then walked in a configured order, and their text, with
 * inline formatting markers, is handed out through GetNextChar. As the framework assigns
 * segment-part IDs, ReplaceCurrentSegmentPartWithID overwrites the matching text in the .mrd with
 * labels such as L12, and ImportFinished stores the run's options in an extra worksheet, saves the
 * .mrd and can build an HTML preview. On export the same walk runs over the .mrd, each label is
 * replaced by its translated segment parts with their formatting, sheet names and visibility are
 * restored, and the workbook is saved to the target path. When the import type is not Excel or
 * Excel cannot be started, the main import and export entry points defer to the base converter.
 */
using ExcelWrappers = RentaZo.DocConverters.ExcelInteropWrappers;
using System;
using System.Collections;

using RentaZo.DocConverters.ExcelInteropWrappers;
using System.Collections.Generic;
using RentaZo.Common;
using System.Reflection;
using System.Text;
using System.IO;
using Kilgray.Utils;
using System.Threading;
using AppDefines = Kilgray.Utils.AppDefines;
using System.Globalization;
using RentaZo.DocConverterFramework.Sdk;
using System.IO.Abstractions;

namespace RentaZo.DocConverters.MSExcel.Interop
{
	/// <summary>
	/// Class for converting .xls, .xlsx files to .ici, .exi files.
	/// </summary>
	public class MSExcelInteropConverter : MSExcelConverter
	{
		/// <summary>
		/// Full path of the intermediate workbook: the working directory plus the working file name
		/// with an .mrd extension. Import writes it, export reopens it and Cancel deletes it.
		/// </summary>
		private string mrdOutputFileName;
		#region Inits
		/// <summary>
		/// Static lock shared by all instances, so only one converter at a time starts its pair of
		/// Excel instances in OpenDocument.
		/// </summary>
		private static readonly object syncRootExcelAppCreate = new object();
		private const ExcelWrappers.MsoTriStateWrapper OFF = ExcelWrappers.MsoTriStateWrapper.msoFalse;
		private const ExcelWrappers.MsoTriStateWrapper ON = ExcelWrappers.MsoTriStateWrapper.msoTrue;
		/// <summary>
		/// Probe text written into the first character of a cell or shape and read back; if it does
		/// not come back unchanged, the object is treated as write-protected.
		/// </summary>
		private static string ReplaceStr = "�";
		#region tmp
		/// <summary>
		/// Set by OpenDocument and cleared on the first GetNextChar call, so InitOutput runs once
		/// per opened document.
		/// </summary>
		private bool firstChar;
		/// <summary>
		/// Guards CloseExcel so its cleanup runs once until the next OpenDocument resets it.
		/// </summary>
		private bool closed;
		/// <summary>
		/// Limits the protection warning to one message per document; export sets it to true up
		/// front, so no warning appears there.
		/// </summary>
		private bool protectionMessageShown;

		/// <summary>
		/// Backed by the base class field sourceWorkbookCom and cast to the wrapper type on each
		/// read; this workbook is opened read-only and serves comment and context lookups.
		/// </summary>
		private ExcelWrappers.WorkbookWrapper sourceWorkbook
		{
			get { return (ExcelWrappers.WorkbookWrapper)sourceWorkbookCom; }
			set { sourceWorkbookCom = value; }
		}
		/// <summary>
		/// The writable .mrd copy whose cells and shapes are overwritten with labels on import and
		/// with translations on export.
		/// </summary>
		private ExcelWrappers.WorkbookWrapper destWorkbook;

		/// <summary>
		/// Excel instance holding the source workbook, stored in the base field sourceAppCom;
		/// export sets it to null.
		/// </summary>
		private ExcelWrappers.ApplicationClassWrapper sourceApp
		{
			get { return (ExcelWrappers.ApplicationClassWrapper)sourceAppCom; }
			set { sourceAppCom = value; }
		}
		/// <summary>
		/// Second Excel instance holding the .mrd; cells are fetched through its get_Range with
		/// plain addresses, which is why MeasureWorkSheet activates each sheet before its cells are
		/// read.
		/// </summary>
		private ExcelWrappers.ApplicationClassWrapper destApp;

		/// <summary>
		/// 1-based index of the worksheet being walked, advanced by getNextObject and moved on by
		/// MeasureWorkSheet when sheets are skipped.
		/// </summary>
		private int currentWorkSheet;

		/// <summary>
		/// 1-based cursor over the used area; a value of 0 means a right-to-left column walk moved
		/// past column A, and getNextObject then moves to the next sheet.
		/// </summary>
		private int currentRow;
		private int currentCol;
		/// <summary>
		/// Index of the next entry in shapeListForCurrentWorksheet; MeasureWorkSheet resets it to 0
		/// for each sheet.
		/// </summary>
		private int currentShape;

		/// <summary>
		/// Bounds of the trimmed used area of the current sheet; -1 once MeasureWorkSheet has run
		/// past the last sheet, which ends both the walk and the measuring loop in OpenDocument.
		/// </summary>
		private int maxRow;
		private int maxCol;
		/// <summary>
		/// Highest numeric part of any segment-part ID seen so far; -1 before the first one.
		/// </summary>
		private int maxid = -1;
		/// <summary>
		/// One letter per worksheet in workbook order: V for visible, H for hidden, X for very
		/// hidden. Stored in the info sheet on import and applied back to the sheets on export.
		/// </summary>
		private string visibilityString;

		/// <summary>
		/// Characters waiting to be returned by GetNextChar; each entry also records the cell or
		/// shape it came from, which ReplaceCurrentSegmentPartWithID uses.
		/// </summary>
		private CharBuffer buffer;

		private bool optionDlgConfigured;

		/// <summary>
		/// Progress counters: the cell total over all measured sheets, starting at 1, and the
		/// number of cells returned so far by getNextObject.
		/// </summary>
		private int totalNumOfCells;
		private int idxOfcurrentCell;

		/// <summary>
		/// Text frame of the last label replacement in a shape; when a different frame comes up,
		/// the search offset is reset to 0.
		/// </summary>
		private TextFrameWrapper lastProcessedtf;
		protected List<ShapeWrapper> shapeListForCurrentWorksheet = null;

		/// <summary>
		/// Search offset into the current cell or shape text, shared by both paths of
		/// ReplaceCurrentSegmentPartWithID and by AddSegmentPartToShape, so consecutive parts of
		/// one object are matched in order.
		/// </summary>
		private int lastProcessedtrPos;

		/// <summary>
		/// A cell whose text became shorter when segment text was replaced by a label, and by how
		/// many characters; the preview pads such cells back toward their original length.
		/// </summary>
		private struct ModifiedRange
		{
			public RangeWrapper range;
			public int numOfRemovedChars;
		}
		/// <summary>
		/// Filled only in interactive runs and null on the command line; read by
		/// CreateHTMLPreviewFiles.
		/// </summary>
		private List<ModifiedRange> ModifiedRangeList;

		/// <summary>
		/// Cell of the last label replacement; a different cell resets longcell and the search
		/// offset.
		/// </summary>
		private RangeWrapper lastProcessedCell;
		/// <summary>
		/// Once true for the current cell, later replacements rewrite the whole value instead of
		/// going through Characters, because the cell text is 255 characters or longer.
		/// </summary>
		private bool longcell;
		/// <summary>
		/// Character formats gathered while one cell or shape is exported and applied after all its
		/// labels are replaced; cell entries hold 1-based positions, shape entries 0-based ones.
		/// </summary>
		private System.Collections.ArrayList cellformatting;

		/// <summary>
		/// Cached result of the one-time Excel availability probe, shared by all instances for the
		/// life of the process.
		/// </summary>
		private static bool excelIsAvaliableFlag = false;
		private static bool excelIsAvailableDetermined = false;
		#endregion tmp
		/// <summary>
		/// Lock around the availability probe so only one thread runs it.
		/// </summary>
		private static readonly object syncRoot = new object();

		#endregion Inits

		#region Options
		/// <summary>
		/// The first call anywhere in the process starts and quits one Excel instance; later calls
		/// reuse the cached answer.
		/// </summary>
		protected override bool IsExcelInteropAvailable()
		{
			return excelIsAvaliable();
		}

        protected override XLSX.XLSXConverter CreateXLSXConverter()
        {
			return new XLSX.Interop.XLSXInteropConverter();
		}
		#endregion

		#region AuxilliaryMethods
		/// <summary>
		/// Serializes excluded ranges for the info sheet as a count followed by each range, every
		/// item ending in a semicolon: two ranges give "2;first;second;", and a null list gives
		/// "0;". ReadRangeList reads this format back.
		/// </summary>
		private static string RangeListToString(ArrayList rangeList)
		{
			StringBuilder sb = new StringBuilder();
			if (rangeList == null)
			{
				sb.Append("0;");
			}
			else
			{
				sb.Append(rangeList.Count.ToString());
				sb.Append(';');
				foreach (MyRange r in rangeList)
				{
					sb.Append(r.ToString2());
					sb.Append(';');
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// Parses the list written by RangeListToString, with start at the first digit of the
		/// count. Each entry is split at its last '!' into sheet name and address, and the address
		/// is rebuilt with a '$' before each letter run and each digit run: Sheet1!A1:B5 becomes
		/// $A$1:$B$5 on Sheet1. The second digit loop also takes the ':' because it sorts below
		/// 'A', and the loops expect an address with two corners.
		/// </summary>
		private ArrayList ReadRangeList(string optionString, int start)
		{
			ArrayList rangeList = new ArrayList();
			int last = optionString.IndexOf(';', start);
			for (int n = Convert.ToInt32(optionString.Substring(start, last - start), 10); n > 0; --n)
			{
				start = last;
				last = optionString.IndexOf(';', ++start);
				string sr = optionString.Substring(start, last - start);
				int p = sr.LastIndexOf('!');
				StringBuilder sb = new StringBuilder();
				sb.Append('$');
				int i = p + 1;
				while (sr[i] > '9')
					sb.Append(sr[i++]);
				sb.Append('$');
				while (sr[i] < 'A')
					sb.Append(sr[i++]);
				sb.Append('$');
				while (sr[i] > '9')
					sb.Append(sr[i++]);
				sb.Append('$');
				while (i < sr.Length)
					sb.Append(sr[i++]);
				MyRange tmp = new MyRange(sb.ToString(), sr.Substring(0, p));
				rangeList.Add(tmp);
			}
			return rangeList;
		}

		/// <summary>
		/// Moves i to the next worksheet to walk and sets up the cursor and bounds for it. Past the
		/// last sheet, maxRow and maxCol stay at -1, and when putEof is set a zero character is
		/// pushed into the buffer as the end marker. Hidden sheets are skipped unless
		/// IncludeHiddenWorksheets is set; a sheet that cannot be activated may be reported and is
		/// skipped by recursion. The same index is activated in the source workbook so comment and
		/// context lookups read the matching sheet.
		/// </summary>
		public void MeasureWorkSheet(ref int i, bool putEof, bool silent)
		{
			// Reset before the bounds check, so callers see maxCol = -1 and a fresh cursor even
			// when no sheet is left.
			currentRow = currentCol = 1;
			currentShape = 0;
			maxRow = maxCol = -1;
			if (destWorkbook.Worksheets.Count < i)
			{
				if (buffer != null && putEof)
				{
					buffer.AddChar((char)0, true);
				}
				return;
			}
			ExcelWrappers.WorksheetWrapper sheet = null;
			// i is post-incremented while hidden sheets are skipped, and the i-- below leaves it
			// on the accepted sheet. If every remaining sheet is hidden, the method returns
			// without the end marker.
			do
			{
				if (i > destWorkbook.Worksheets.Count)
					return;
				sheet = destWorkbook.Worksheets[i++];
				if (sheet == null)
					return;
			} while (!this.filterConfig.IncludeHiddenWorksheets && sheet.Visible != ExcelWrappers.XlSheetVisibilityWrapper.xlSheetVisible);

			i--;

			// Included hidden sheets are made visible in the .mrd so they can be activated; their
			// original state was recorded in visibilityString before any measuring. If the first
			// attempt throws, activation alone is tried once more.
			try
			{
				sheet.Visible = ExcelWrappers.XlSheetVisibilityWrapper.xlSheetVisible;
				sheet.Activate();
			}
			catch
			{
				sheet.Activate();
			}

			// If activation did not take effect, the sheet is treated as protected. It is
			// skipped, and the next sheet is measured instead.
			if (!sheet.Equals(destWorkbook.ActiveSheet))
			{
				if (!silent && sourceWorkbook != null && !AppDefines.RunningInNonInteractiveEnvironment)
				{
					AddMessageToProgressDlg(RentaZoResourceManager.Instance.GetString("ExcelImport.DocumentProtected.Worksheet"), true);
				}
				i++;
				MeasureWorkSheet(ref i, putEof, silent);
				return;
			}
			if (sourceWorkbook != null)
			{
				// Keeps the source instance's active sheet in step with the .mrd, because comment
				// and context lookups fetch cells through sourceApp.get_Range.
				sourceWorkbook.Worksheets[i].Activate();
			}

			//rows and cols
			int rowCount = sheet.UsedRange.Rows.Count;
			// maxCol is trimmed from the used range's last column leftward, dropping each column
			// whose cells in rows 1 to EndRow are all empty and stopping at column 1. For example,
			// a used range ending in column E with D and E empty gives maxCol 3, so a sheet always
			// yields at least one column.
			MyRange usedRange = new MyRange(sheet.UsedRange.GetAddress(ReferenceStyle: ExcelWrappers.XlReferenceStyleWrapper.xlA1), sheet.Name);
			maxCol = MyRange.Col2Num(usedRange.EndColumn);
			for (; maxCol > 1; maxCol--)
			{
				string startString = MyRange.Num2Col(maxCol) + "1";
				string endString = MyRange.Num2Col(maxCol) + usedRange.EndRow.ToString();
				RangeWrapper testRange = destApp.get_Range(startString, endString);
				// When EndRow is 1 the probed column is a single cell and Value is a scalar, not
				// an array, so it is tested directly.
				if (startString == endString)
				{
					if (testRange.Value == null)
						continue;
					break;
				}
				// A multi-cell Value is a 1-based two-dimensional array, indexed here by row and
				// then column 1.
				object[,] values = (object[,])testRange.Value;
				bool emptyCol = true;
				for (int i2 = 1; i2 <= usedRange.EndRow; i2++)
				{
					if (values[i2, 1] != null)
					{
						emptyCol = false;
						break;
					}
				}
				if (!emptyCol)
					break;
			}
			// Rows are not trimmed; maxRow is the used range's last row, counted from row 1.
			maxRow = usedRange.EndRow;
			if (filterConfig.LinearizationDir == LinearizationDirOptions.RowsRightToLeft || filterConfig.LinearizationDir == LinearizationDirOptions.ColumnsRightToLeft)
				currentCol = maxCol;
		}
		/// <summary>
		/// Decides whether an object from getNextObject is translated. A shape qualifies when its
		/// first character can be read, is not empty, and can be overwritten and restored. A cell
		/// qualifies when it holds a non-empty string, or a formula while IncludeFormulae is set,
		/// and lies outside every excluded range; numbers, dates and other non-string values are
		/// skipped. Export uses it in the same walk to find the objects that carry labels.
		/// </summary>
		public bool IsValid(object obj)
		{
			if (obj is ShapeWrapper)
			{
				ShapeWrapper shape = (ShapeWrapper)obj;
				string s = null;
				try
				{
					// Reading the first character throws for shapes without usable text, and those
					// are skipped.
					s = shape.TextFrame.Characters(1, 1).Text;
				}
				catch
				{
					return false;
				}
				if (s == "")
					return false;
				// The probe text replaces the first character; if it reads back unchanged, the
				// original character is put back. Otherwise the write counts as blocked and is
				// handled like protection.
				try
				{
					shape.TextFrame.Characters(1, 1).Text = ReplaceStr;
					if (shape.TextFrame.Characters(1, 1).Text == ReplaceStr)
					{
						shape.TextFrame.Characters(1, 1).Text = s;
					}
					else
					{
						shape.TextFrame.Characters(1, 1).Text = "";
						throw new Exception();
					}
				}
				catch
				{
					// The warning appears once per document and never in non-interactive runs.
					if (!protectionMessageShown && !AppDefines.RunningInNonInteractiveEnvironment)
					{
						AddMessageToProgressDlg(RentaZoResourceManager.Instance.GetString("ExcelImport.DocumentProtected"), true);
						protectionMessageShown = true;
					}
					return false;
				}
				return true;
			}
			if (!(obj is RangeWrapper))
			{
				return false;
			}
			RangeWrapper cell = (RangeWrapper)obj;
			// For formula cells the formula text, not the computed value, decides validity.
			object s2 = cell.Value;
			if (cell.HasFormula)
			{
				s2 = cell.Formula;
			}
			if (s2 == null)
			{
				return false;
			}
			if (s2 is string)
			{
				if ((string)s2 == "")
				{
					return false;
				}
			}
			MyRange m = new MyRange(cell.GetAddress(ReferenceStyle: ExcelWrappers.XlReferenceStyleWrapper.xlA1), cell.Worksheet.Name);
			// Cells inside any excluded range are skipped, including ranges that CellIntoBuffer
			// added after a failed write.
			if (MyRange.IsIncludedInAnyRange(filterConfig.ExcludedRangeList, m) != null)
			{
				return false;
			}
			if (cell.HasFormula)
			{
				if (!filterConfig.IncludeFormulae)
				{
					return false;
				}
			}
			else if (s2.GetType() != typeof(string))
			{
				return false;
			}
			return true;
		}

		public bool ShapeIntoBuffer(ShapeWrapper shp)
		{
			buffer.SetShapeValue(shp);
			TextFrameWrapper tf = shp.TextFrame;
			string tfText = GetTextFrameText(tf);

			double lastSize = -1;
			double lastWeight = 0;        // Size of last character found. 0 means that it was not defined.
			string lastFontName = "";

			bool isitItalic = false;
			bool isitBold = false;
			bool isitUnderlined = false;
			// i1 indexes the string while j1 counts only non-'\r' characters and is the 1-based
			// position passed to Characters.
			for (int i1 = 0, j1 = 0; i1 < tfText.Length; i1++)
			{
				char c = tfText[i1];
				if (c != '\r')
				{
					j1++;

					ExcelWrappers.FontWrapper ef = tf.Characters(j1, 1).Font;
					bool thisChar_isitBold;
					// A DBNull font property means mixed formatting, and it is read as false here.
					if (ef.Bold.GetType() == typeof(System.DBNull))
						thisChar_isitBold = false;
					else
						thisChar_isitBold = (bool)ef.Bold;
					bool thisChar_isitItalic;
					if (ef.Italic.GetType() == typeof(System.DBNull))
						thisChar_isitItalic = false;
					else
						thisChar_isitItalic = (bool)ef.Italic;
					// Any Underline value that is not a Boolean counts as underlined.
					bool thisChar_isitUnderlined = !(ef.Underline is Boolean);

					if (i1 > 0)         // i1 > 0 refers to the previous character processed (this is not the first character of the shape).
					{
						ef = tf.Characters(j1, 1).Font;
						// lastSize holds the previous character's colour, lastWeight its size and
						// lastFontName its font name; a property of another type, such as DBNull,
						// is not compared and does not update its tracker.
						if ((ef.Color.GetType() == typeof(double) && lastSize != (double)ef.Color) ||
							(ef.Size.GetType() == typeof(double) && lastWeight != (double)ef.Size) ||
							(ef.Name.GetType() == typeof(string) && lastFontName != (string)ef.Name))
						{
							buffer.AddChar('\uE020', true);
						}
					}
					if (ef.Color.GetType() == typeof(double))
					{
						lastSize = (double)ef.Color;
					}
					if (ef.Size.GetType() == typeof(double))
					{
						lastWeight = (double)ef.Size;
					}
					if (ef.Name.GetType() == typeof(string))
						lastFontName = (string)ef.Name;
					if (isitBold != thisChar_isitBold)
					{
						isitBold = thisChar_isitBold;
						if (isitBold)
						{
							buffer.AddChar('\uE000', true);
						}
						else
						{
							buffer.AddChar('\uE001', true);
						}
					}
					if (isitItalic != thisChar_isitItalic)
					{
						isitItalic = thisChar_isitItalic;
						if (isitItalic)
						{
							buffer.AddChar('\uE002', true);
						}
						else
						{
							buffer.AddChar('\uE003', true);
						}
					}
					if (isitUnderlined != thisChar_isitUnderlined)
					{
						isitUnderlined = thisChar_isitUnderlined;
						if (isitUnderlined)
						{
							buffer.AddChar('\uE004', true);
						}
						else
						{
							buffer.AddChar('\uE005', true);
						}
					}
					buffer.AddChar(c, false);
				}
			}
			// Runs still open at the end are closed, so each shape's markers come in pairs.
			if (isitBold)
			{
				buffer.AddChar('\uE001', true);
			}
			if (isitItalic)
			{
				buffer.AddChar('\uE003', true);
			}
			if (isitUnderlined)
			{
				buffer.AddChar('\uE005', true);
			}
			buffer.AddChar('\uE021', true);
			return true;
		}

		public bool CellIntoBuffer(RangeWrapper sel)
		{
			string value;
			try
			{
				if (sel.HasFormula)
				{
					value = (string)sel.Formula;
					sel.Value = "'!" + value;
				}
				else
				{
					value = (string)sel.Value;
				}

				string val = "";

				// val is the cell's current string; for a formula cell that is "!" plus the
				// formula, because a leading apostrophe is not part of a cell's value.
				if (sel.Value.GetType() == typeof(string))
					val = (string)sel.Value;

				// A leading byte order mark is deleted from the cell and from both copies of the
				// text, so it reaches neither the buffer nor the label search.
				if (val[0] == 0xFEFF)//BOM
				{
					sel.GetCharacters(1, 1).Text = "";
					val = val.Substring(1);
					value = value.Substring(1);
				}

				// Below 255 characters the write test goes through Characters on the first
				// character; on success that character is restored, doubled if it was an
				// apostrophe. Longer text is tested by replacing the whole value and then writing
				// the original back, with an extra apostrophe in front when it starts with one.
				if (val.Length < 255)
				{
					sel.GetCharacters(1, 1).Text = ReplaceStr;
					if (sel.GetCharacters(1, 1).Text == ReplaceStr)
					{
						if (val[0] == '\'')
							sel.GetCharacters(1, 1).Text = "''";
						else
							sel.GetCharacters(1, 1).Text = val.Substring(0, 1);
					}
					else
					{
						sel.GetCharacters(1, 1).Text = "";
						throw new Exception();
					}
				}
				else
				{
					sel.Value = ReplaceStr;
					if ((string)sel.Value == ReplaceStr)
					{
						if (val[0] == '\'')
							val = "'" + val;// Restore the original value

						sel.Value = val;
					}
					else
					{
						throw new Exception("Cannot replace cell content.");
					}
				}
			}
			catch
			{
				if (!protectionMessageShown && !AppDefines.RunningInNonInteractiveEnvironment)
				{
					AddMessageToProgressDlg(RentaZoResourceManager.Instance.GetString("ExcelImport.DocumentProtected"), true);
					protectionMessageShown = true;
				}
				// The range is added under the active sheet's name, so IsValid skips the cell from
				// now on and the info sheet written by ImportFinished records it.
				filterConfig.ExcludedRangeList.Add(CreateRange(sel, destWorkbook.ActiveSheet.Name));
				return false;
			}

			// Tags the following characters with this cell so ReplaceCurrentSegmentPartWithID can
			// find it.
			buffer.SetCellValue(sel);
			bool isitItalic = false;
			bool isitBold = false;
			bool isitUnderlined = false;
			object bold = null;
			object italic = null;
			object underline = null;

			object fFont = null;
			object fFontSize = null;

			object fSubscript = null;
			object fSuperScript = null;
			object fFontColor = null;
			bool errorOccurred = false;

			ExcelWrappers.FontWrapper f = sel.GetCharacters(1, 1).Font;

			// Reads the font of the whole text at once; any property returned as DBNull differs
			// across the text and sends the cell to the per-character path below.
			try
			{
				f = sel.GetCharacters(1, value.Length).Font;

				fFont = f.Name.ToString();
				fFontSize = f.Size;
				fSubscript = f.Subscript;
				fSuperScript = f.Superscript;
				fFontColor = f.Color;

				bold = f.Bold;
				italic = f.Italic;
				underline = f.Underline;
			}
			catch
			{
				errorOccurred = true;
			}

			// Uniform formatting, or a failed read treated as plain text, wraps the whole text in
			// a single set of markers.
			if (errorOccurred ||
					(bold.GetType() != typeof(System.DBNull) && italic.GetType() != typeof(System.DBNull)
						&& underline.GetType() != typeof(System.DBNull) && fFont.GetType() != typeof(System.DBNull)
						&& fFontSize.GetType() != typeof(System.DBNull) && fFontColor.GetType() != typeof(System.DBNull)
						&& fSuperScript.GetType() != typeof(System.DBNull) && fSubscript.GetType() != typeof(System.DBNull)
					 )
				)
			{
				if (errorOccurred)
				{
					isitItalic = false;
					isitBold = false;
					isitUnderlined = false;
				}
				else
				{
					isitItalic = (bool)italic;
					isitBold = (bool)bold;
					// An underline value above zero counts as underlined.
					isitUnderlined = (Int32)underline > 0;
				}

				if (isitBold)
					buffer.AddChar('\uE000', true);
				if (isitItalic)
					buffer.AddChar('\uE002', true);
				if (isitUnderlined)
					buffer.AddChar('\uE004', true);

				foreach (char c in value)
					buffer.AddChar(c, false);

				if (isitBold)
					buffer.AddChar('\uE001', true);
				if (isitItalic)
					buffer.AddChar('\uE003', true);
				if (isitUnderlined)
					buffer.AddChar('\uE005', true);
			}
			else
			{
				isitItalic = false;
				isitBold = false;
				isitUnderlined = false;

				f = sel.GetCharacters(1, 1).Font;

				fFontSize = f.Size;
				fFont = f.Name.ToString();

				fSubscript = f.Subscript;
				fSuperScript = f.Superscript;

				fFontColor = f.Color;

				for (int i = 0; i < value.Length; i++)
				{
					f = sel.GetCharacters(i + 1, 1).Font;
					bold = f.Bold;
					italic = f.Italic;
					underline = f.Underline;
					if (isitBold != ((bool)bold))
					{
						isitBold = (bool)bold;
						if (isitBold)
							buffer.AddChar('\uE000', true);
						else
							buffer.AddChar('\uE001', true);
					}

					if (isitItalic != ((bool)italic))
					{
						isitItalic = (bool)italic;
						if (isitItalic)
							buffer.AddChar('\uE002', true);
						else
							buffer.AddChar('\uE003', true);
					}

					if (isitUnderlined != ((System.Int32)underline > 0))
					{
						isitUnderlined = (Int32)underline > 0;
						if (isitUnderlined)
							buffer.AddChar('\uE004', true);
						else
							buffer.AddChar('\uE005', true);
					}

					if ((double)fFontSize != (double)f.Size)
					{
						fFontSize = f.Size;
						buffer.AddChar('\uE020', true);
					}

					if ((double)fFontColor != (double)f.Color)
					{
						fFontColor = f.Color;
						buffer.AddChar('\uE020', true);
					}

					if (fFont.ToString() != f.Name.ToString())
					{
						fFont = f.Name;
						buffer.AddChar('\uE020', true);
					}

					if ((bool)fSubscript != (bool)f.Subscript)
					{
						fSubscript = f.Subscript;
						buffer.AddChar('\uE020', true);
					}

					if ((bool)fSuperScript != (bool)f.Superscript)
					{
						fSuperScript = f.Superscript;
						buffer.AddChar('\uE020', true);
					}

					buffer.AddChar(value[i], false);
				}
				if (isitBold)
					buffer.AddChar('\uE001', true);
				if (isitItalic)
					buffer.AddChar('\uE003', true);
				if (isitUnderlined)
					buffer.AddChar('\uE005', true);
			}

			buffer.AddChar('\uE021', true);
			return true;
		}

		/// <summary>
		/// Adds a shape that is not hidden and is at least 1 by 1 in size, then its group members
		/// recursively. GroupItems throws for a shape that is not a group, and that exception is
		/// ignored. A group and each of its members both end up in the list.
		/// </summary>
		private void AddShapeToShapeList(ShapeWrapper shp)
		{
			if (shp.Visible == ExcelWrappers.MsoTriStateWrapper.msoFalse)
				return;
			if (shp.Height < 1)
				return;
			if (shp.Width < 1)
				return;
			shapeListForCurrentWorksheet.Add(shp);

			try
			{
				foreach (ShapeWrapper shp2 in shp.GroupItems)
				{
					AddShapeToShapeList(shp2);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Rebuilds the list from the active sheet of the .mrd, so it has to run after
		/// MeasureWorkSheet has activated the sheet.
		/// </summary>
		private void BuildShapeList()
		{
			shapeListForCurrentWorksheet = new List<ShapeWrapper>();
			foreach (ShapeWrapper shp in destWorkbook.ActiveSheet.Shapes)
			{
				AddShapeToShapeList(shp);
			}
		}

		/// <summary>
		/// Returns the next shape or cell in walk order, or null once every sheet is done. Each
		/// sheet's shapes come first, then cells in LinearizationDir order: RowsLeftToRight with
		/// maxCol 3 gives A1, B1, C1, A2 and so on. When the cursor leaves the used area, the next
		/// sheet is measured (pushing the end marker past the last sheet) and its shape list
		/// rebuilt, so on each later sheet the first cell is returned before that sheet's shapes.
		/// </summary>
		private object getNextObject()
		{
			if (shapeListForCurrentWorksheet == null)
				this.BuildShapeList();

			if (currentShape < shapeListForCurrentWorksheet.Count)
				return shapeListForCurrentWorksheet[currentShape++];

			// A zero column comes from the leftward step of ColumnsRightToLeft.
			if (currentRow > maxRow || currentCol > maxCol || currentRow == 0 || currentCol == 0)
			{
				currentWorkSheet++;
				MeasureWorkSheet(ref currentWorkSheet, true, false);
				BuildShapeList();

				// Past the last sheet MeasureWorkSheet leaves the bounds at -1, so this returns
				// null.
				if (currentRow > maxRow || currentCol > maxCol)
					return null;
			}

			// The address is taken before the cursor moves, so the cursor always points at the
			// next cell to return.
			string addr = MyRange.Num2Col(currentCol) + currentRow.ToString();
			var cell = destApp.get_Range(addr, addr);
			LinearizationDirOptions linearizationDir = filterConfig.LinearizationDir;
			switch (linearizationDir)
			{
				case LinearizationDirOptions.RowsLeftToRight:
					currentCol++;
					if (currentCol > maxCol)
					{
						currentCol = 1;
						currentRow++;
					}
					break;
				case LinearizationDirOptions.RowsRightToLeft:
					currentCol--;
					if (currentCol == 0)
					{
						currentCol = maxCol;
						currentRow++;
					}
					break;
				case LinearizationDirOptions.ColumnsLeftToRight:
					currentRow++;
					if (currentRow > maxRow)
					{
						currentRow = 1;
						currentCol++;
					}
					break;
				case LinearizationDirOptions.ColumnsRightToLeft:
					currentRow++;
					if (currentRow > maxRow)
					{
						currentRow = 1;
						currentCol--;
					}
					break;
				default:
					throw new Exception("Fatal internal error: No such orientation.");
			}
			idxOfcurrentCell++;
			return cell;
		}

		/// <summary>
		/// Fills the buffer from the next translatable cell or shape. Objects that fail IsValid, or
		/// whose copy into the buffer fails, are skipped; it stops after one success, on
		/// cancellation, or when getNextObject returns null.
		/// </summary>
		private void ReadNextCell()
		{
			while (true)
			{
				if (base.Cancelled)
					return;
				// Progress is the number of cells returned plus the current shape index.
				this.ProgressN = (int)(idxOfcurrentCell + currentShape);

				object o = getNextObject();
				if (o == null)
					return;
				if (o is RangeWrapper)
				{
					RangeWrapper r = (RangeWrapper)o;
					if (!IsValid(r))
						continue;
					if (!CellIntoBuffer(r))
						continue;
					return;
				}
				if (o is ShapeWrapper)
				{
					ShapeWrapper s = (ShapeWrapper)o;
					if (!IsValid(s))
						continue;
					if (!ShapeIntoBuffer(s))
						continue;
					return;
				}
			}
		}

		/// <summary>
		/// Finds a cell's comment according to CommentType and reads it from the source workbook,
		/// since the .mrd cells may already hold labels. GeneralComment applies the configured
		/// general rule through a helper range anchored at $A$1 of the cell's sheet.
		/// AdvancedSettings uses the first AdvCommentRules range that contains the cell, unless a
		/// NoCommentRanges range contains it. Numbers and other non-string values are converted
		/// with ToString; an empty comment cell or no matching rule gives null.
		/// </summary>
		public string GetCommentForCell(RangeWrapper sel)
		{
			if (filterConfig.CommentType == CommentTypes.NoComment)
			{
				return null;
			}
			if (filterConfig.CommentType == CommentTypes.GeneralComment)
			{
				WorksheetWrapper ws = sel.Worksheet;
				MyRange helperRange = new MyRange("$A$1", ws.Name);
				helperRange.AddCommentCell(filterConfig.GeneralComment);
				string newAddress = helperRange.GetCommentForCell(new MyRange(sel.GetAddress(ReferenceStyle: ExcelWrappers.XlReferenceStyleWrapper.xlA1), sel.Worksheet.Name));
				sel = sourceApp.get_Range(newAddress, newAddress);
				object val = sel.Value;
				if (val != null)
				{
					if (val.GetType() == typeof(string))
					{
						return (string)val;
					}
					else
					{
						// Convert number to string.
						return val.ToString();
					}
				}
				return null;
			}
			if (filterConfig.CommentType == CommentTypes.AdvancedSettings)
			{
				WorksheetWrapper ws = sel.Worksheet;
				MyRange m = new MyRange(sel.GetAddress(ReferenceStyle: ExcelWrappers.XlReferenceStyleWrapper.xlA1), ws.Name);
				if (MyRange.IsIncludedInAnyRange(filterConfig.NoCommentRanges, m) != null)
				{
					return null;
				}
				MyRange rangeRule = null;
				if ((rangeRule = MyRange.IsIncludedInAnyRange(filterConfig.AdvCommentRules, m)) == null)
				{
					return null;
				}
				string newAddress = rangeRule.GetCommentForCell(m);
				if (newAddress == null)
				{
					return null;
				}
				sel = sourceApp.get_Range(newAddress, newAddress);
				object val = sel.Value;
				if (val != null)
				{
					if (val.GetType() == typeof(string))
					{
						return (string)val;
					}
					else
					{
						// Convert number to string.
						return val.ToString();
					}
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Same lookup for context: null when context IDs are off; an empty string when the cell is
		/// in NoContextRanges, matches no AdvContextRules range, the rule yields no address, or the
		/// context cell is empty; otherwise the text of the context cell in the source workbook.
		/// </summary>
		public string GetContextForCell(RangeWrapper sel)
		{

			if (filterConfig.UseContextIDs == true)
			{
				WorksheetWrapper ws = sel.Worksheet;
				MyRange m = new MyRange(sel.GetAddress(ReferenceStyle: ExcelWrappers.XlReferenceStyleWrapper.xlA1), ws.Name);
				if (MyRange.IsIncludedInAnyRange(filterConfig.NoContextRanges, m) != null)
				{
					return "";
				}
				MyRange rangeRule = null;
				if ((rangeRule = MyRange.IsIncludedInAnyRange(filterConfig.AdvContextRules, m)) == null)
				{
					return "";
				}
				string newAddress = rangeRule.GetContextForCell(m);
				if (newAddress == null)
				{
					return "";
				}
				sel = sourceApp.get_Range(newAddress, newAddress);
				object val = sel.Value;
				if (val != null)
				{
					if (val.GetType() == typeof(string))
					{
						return (string)val;
					}
					else
					{
						// Convert number to string.
						return val.ToString();
					}
				}
				return "";
			}
			return null;
		}
		#endregion

		#region fileReadingConvertionMethodsOverridedOrOverLoaded
		private void InitOutput()
		{
			LinearizationDirOptions linearizationDir = filterConfig.LinearizationDir;
			if (linearizationDir == LinearizationDirOptions.RowsRightToLeft || linearizationDir == LinearizationDirOptions.ColumnsRightToLeft)
			{
				currentCol = maxCol;
			}
			if (filterConfig.IncludeSheetNames)
			{
				foreach (WorksheetWrapper ws in destWorkbook.Worksheets)
				{
					buffer.AddChar('\uE022', true);
					string val = ws.Name;
					for (int i = 0; i < val.Length; i++)
					{
						char c = val[i];
						buffer.AddChar(c, false);
					}
					buffer.AddChar('\uE021', true);
				}
			}
		}

		/// <summary>
		/// Stores what export needs in cell A1 of the info worksheet, adding that sheet after the
		/// last one when it is absent. The text is '#', the LinearizationDir number, T or F for
		/// IncludeFormulae, the sheet-name count, visibilityString, ';' and the excluded range
		/// list. For example, "#0T3VVH;0;" means direction 0, formulae on, three name segments,
		/// sheets visible, visible and hidden, and no exclusions. The value is read back, and any
		/// failure is rethrown with the critical protection message, carrying the inner exception
		/// only in interactive runs.
		/// </summary>
		private void WriteSpecInfo()
		{
			WorksheetWrapper sheet = null;
			try
			{
				foreach (WorksheetWrapper sw in destWorkbook.Worksheets)
				{
					if (sw.Name == "MemoQinfo")
					{
						sheet = sw;
						break;
					}
				}
				if (sheet == null)
				{
					// The sheet goes after the current last one, which is where
					// GetAndDeleteSpecInfo looks for it.
					var previous = destWorkbook.Worksheets[destWorkbook.Worksheets.Count];
					sheet = destWorkbook.Worksheets.Add(Type.Missing, previous, Type.Missing, Type.Missing);
					sheet.Name = "MemoQinfo";
				}
				try
				{
					sheet.Activate();
				}
				catch
				{
					sheet.Activate();
				}
				RangeWrapper cell = destApp.get_Range("$A$1", "$A$1");

				string s = "#" + ((int)filterConfig.LinearizationDir).ToString();
				if (filterConfig.IncludeFormulae == true)
					s += "T";
				else
					s += "F";
				// 0 without sheet names; otherwise the sheet count less the info sheet, which
				// matches the number of name segments InitOutput emitted.
				int n = 0;
				if (filterConfig.IncludeSheetNames)
					n = destWorkbook.Worksheets.Count - 1;
				s += n.ToString();

				s += visibilityString;

				s += ";";
				s += RangeListToString(filterConfig.ExcludedRangeList);
				cell.Value = s;
				string t = (string)cell.Value;
				if (s != t)
				{
					throw new Exception("Protection problem.");
				}
			}
			catch (Exception e)
			{
				var msg = RentaZoResourceManager.Instance.GetString("ExcelImport.CriticalProtection");
				if(!AppDefines.RunningInNonInteractiveEnvironment)
					throw new Exception(msg, e);
				else
					throw new Exception(msg);          
			}
		}

		/// <summary>
		/// Reads a text frame in 255-character chunks until a chunk comes back short. For 300
		/// characters the first chunk gives 255 and count becomes 256, so the length equals count -
		/// 1 and reading goes on; the second gives 45 and the loop stops at 300. Text of exactly
		/// 255 characters costs one extra empty read.
		/// </summary>
		private string GetTextFrameText(TextFrameWrapper tf)
		{
			int count = 1;
			StringBuilder sb = new StringBuilder();
			do
			{
				sb.Append(tf.Characters(count, 255).Text);
				count += 255;
			} while (sb.Length == count - 1);

			return sb.ToString();
		}

		/// <summary>
		/// Replaces len characters at the 1-based position pos. For a span of one character or
		/// none, that character's size, font name and colour are copied onto the new text, with
		/// errors ignored. For longer spans, newstr is written over all but the first character,
		/// and that first character is then deleted, so newstr ends up starting at pos.
		/// </summary>
		private void ReplaceTextFrameText(TextFrameWrapper tf, int pos, int len, string newstr)
		{
			if (len < 2)
			{
				// Keep the font size and name.
				ExcelWrappers.FontWrapper f = tf.Characters(pos, 1).Font;
				object oldSize = f.Size;
				object oldFontName = f.Name;
				object oldColor = f.Color;
				tf.Characters(pos, len).Text = newstr;
				f = tf.Characters(pos, newstr.Length).Font;
				try
				{
					f.Size = oldSize;
					f.Name = oldFontName;
					f.Color = oldColor;
				}
				catch
				{
				}
			}
			else
			{
				tf.Characters(pos + 1, len - 1).Text = newstr;
				tf.Characters(pos, 1).Text = "";
			}
		}

		/// <summary>
		/// Returns the document text one character at a time: on the first call InitOutput emits
		/// the sheet names, and whenever the buffer is empty ReadNextCell refills it. A zero
		/// character is returned when nothing is left, or on cancellation, which also closes Excel
		/// and deletes the .mrd through Cancel.
		/// </summary>
		public override char GetNextChar()
		{
			if (this.filterConfig.ImportType == MSExcelFilterConfiguration.MSExcelImportType.ImportExcel
				&&
				excelIsAvaliable())
			{
				if (base.Cancelled)
				{
					Cancel();
					return '\0';
				}
				{
					if (firstChar)
					{
						InitOutput();
						firstChar = false;
					}
					if (buffer.Count == 0)
						ReadNextCell();
					if (buffer.Count > 0)
					{
						return buffer.GetChar();
					}
				}
				return '\0';
			}
			else
				return base.GetNextChar();
		}

		/// <summary>
		/// In the interop path, CloseExcel releases the workbooks and Excel instances; the .mrd
		/// file stays in place.
		/// </summary>
		public override void CleanupAfterException()
		{
			if (this.filterConfig.ImportType == MSExcelFilterConfiguration.MSExcelImportType.ImportExcel
				&&
				excelIsAvaliable())
			{
				CloseExcel();
				return;
			}
			base.CleanupAfterException();
		}

		/// <summary>
		/// Initializes conversion (e.g. opening file to be converted or open text for converting etc.)
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="importTask"></param>
		public override void OpenDocument(string filePath, ImportTask importTask)
		{
			// Interop import setup: reset per-document state, close any source workbook left from
			// an earlier run, start both Excel instances, save the source as the .mrd and open
			// that copy for writing. Sheet visibility is then recorded, every sheet is measured to
			// size the progress bar, and the walk is placed on the first sheet.
			if (this.filterConfig.ImportType == MSExcelFilterConfiguration.MSExcelImportType.ImportExcel
				&&
				excelIsAvaliable())
			{
				displayFormatWarningIfNeccesary(filePath);
				this.protectionMessageShown = false;
				this.mrdOutputFileName = System.IO.Path.Combine(this.workingDirectory, workingFileName + ".mrd");
				this.MaxProgress = 0;
				firstChar = true;
				closed = false;

				//check if temporary directory exists, if not it is created
				IDirectoryInfo wdrd = this.FileSystem.DirectoryInfo.New(this.workingDirectory);
				if (!wdrd.Exists)
				{
					// After creating the directory, the code waits in 10 ms steps until it exists,
					// because the .mrd is saved into it below.
					wdrd.Create();
					while (!this.FileSystem.Directory.Exists(this.workingDirectory)) Thread.Sleep(10);
				}

				if (sourceWorkbook != null)
				{
					try
					{
						sourceWorkbook.Close(false);
						sourceWorkbook.ReleaseComObject();
						sourceWorkbook = null;
					}
					catch
					{
						sourceWorkbook = null;
					}
					try
					{
						sourceApp.Quit();
						sourceApp.ReleaseComObject();
						sourceApp = null;
					}
					catch
					{
						sourceApp = null;
					}
				}

				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				// The static lock keeps converters from starting Excel instances at the same time.
				// Interactive runs start fresh instances; non-interactive runs take them from the
				// shared pool with feature installation turned off. Alerts and events are switched
				// off in both cases.
				lock (syncRootExcelAppCreate)
				{
					if (sourceWorkbook == null)
					{
						try
						{
							if (!AppDefines.RunningInNonInteractiveEnvironment)
							{
								sourceApp = new ApplicationClassWrapper();
							}
							else
							{
								sourceApp = (ApplicationClassWrapper)((OfficeApplicationPool)ExcelApplicationPool.Instance).GetOfficeApplicationClass();
								sourceApp.FeatureInstall = ExcelWrappers.MsoFeatureInstallWrapper.msoFeatureInstallNone;
							}
						}
						catch
						{
							throw new Exception(RentaZoResourceManager.Instance.GetString("DocConverters.OfficeError"));
						}
						sourceApp.DisplayAlerts = false;
						sourceApp.EnableEvents = false;
						// The source stays open read-only for the whole import, and comment and
						// context lookups read from it.
						sourceWorkbook = sourceApp.Workbooks.Open(filePath, ReadOnly: true, Notify: false);
					}

					if (!AppDefines.RunningInNonInteractiveEnvironment)	// GUI
					{
						// Only interactive runs keep ModifiedRangeList, and only the HTML preview
						// reads it.
						this.ModifiedRangeList = new List<ModifiedRange>();
						destApp = new ApplicationClassWrapper();
					}
					else																// command line
					{
						destApp = (ApplicationClassWrapper)((OfficeApplicationPool)ExcelApplicationPool.Instance).GetOfficeApplicationClass();
						destApp.FeatureInstall = ExcelWrappers.MsoFeatureInstallWrapper.msoFeatureInstallNone;
						this.ModifiedRangeList = null;	// Avoid useless modification.
					}
					destApp.DisplayAlerts = false;
					destApp.EnableEvents = false;
				}

				// A leftover .mrd is deleted first; a failed delete is ignored.
				if (this.FileSystem.File.Exists(mrdOutputFileName))
				{
					try
					{
						this.FileSystem.File.Delete(mrdOutputFileName);
					}
					catch
					{
					}
				}
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				try
				{
					// Saving the source as the .mrd in xlNormal format gives a separate copy that
					// can be rewritten while the source workbook stays unchanged.
					sourceWorkbook.SaveAs(mrdOutputFileName, ExcelWrappers.XlFileFormatWrapper.xlNormal, System.Reflection.Missing.Value,
						System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
						ExcelWrappers.XlSaveAsAccessModeWrapper.xlShared, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
						System.Reflection.Missing.Value, System.Reflection.Missing.Value);
				}
				catch (System.Exception e)
				{
					throw e;
				}
				// The copy is opened writable in the second instance, and every label and
				// translation write goes to this workbook.
				destWorkbook = destApp.Workbooks.Open(mrdOutputFileName, ReadOnly: false, Notify: false);

				currentWorkSheet = 1;
				buffer = new CharBuffer(this);
				lastProcessedtf = null;

				//iterate over all worksheets to calculate maxCol and maxRow
				totalNumOfCells = 1;
				idxOfcurrentCell = 0;
				int numOfObjects = 0;

				// Visibility is recorded before measuring, because MeasureWorkSheet makes included
				// hidden sheets visible in the .mrd; export applies these letters back. A sheet in
				// any other state adds no letter.
				visibilityString = "";
				foreach (WorksheetWrapper ws in destWorkbook.Worksheets)
				{
					ExcelWrappers.XlSheetVisibilityWrapper v = ws.Visible;
					switch (v)
					{
						case ExcelWrappers.XlSheetVisibilityWrapper.xlSheetVisible:
							visibilityString += 'V';
							break;
						case ExcelWrappers.XlSheetVisibilityWrapper.xlSheetHidden:
							visibilityString += 'H';
							break;
						case ExcelWrappers.XlSheetVisibilityWrapper.xlSheetVeryHidden:
							visibilityString += 'X';
							break;
						default:
							break;
					}
				}

				// Each sheet is measured silently and without the end marker; maxCol drops to -1
				// past the last sheet, which ends the loop. Progress covers the cells of each
				// trimmed area plus all shapes: sheets of 10 by 5 and 3 by 2 cells with 4 shapes
				// give 1 + 50 + 6 + 4 = 61.
				do
				{
					MeasureWorkSheet(ref currentWorkSheet, false, true);
					if (maxCol > 0)
					{
						try
						{
							// A sheet whose shapes raise an InvalidCastException here adds nothing
							// to the count.
							numOfObjects += destWorkbook.Sheets[currentWorkSheet].Shapes.Count;
						}
						catch (InvalidCastException)
						{

						}
						totalNumOfCells += maxCol * maxRow;
					}
					currentWorkSheet++;
				} while (maxCol > 0);

				MaxProgress = totalNumOfCells + numOfObjects;
				if (createPreview)
					MaxProgress *= 2; //to make room for strange preview files and writing html
				// The walk restarts at the first sheet, this time with the end marker and with
				// protection warnings allowed.
				currentWorkSheet = 1;
				MeasureWorkSheet(ref currentWorkSheet, true, false);
				if (filterConfig.UseContextIDs)
				{
					stringIDBasedContext = true;
				}
			}
			else
			{
				base.OpenDocument(filePath, importTask);
			}
		}

        /// <summary>
        /// In interactive runs where the check on the file path at the top returns false, converts
        /// the source to a macro-enabled workbook at savedXlsmPath through the shared Excel
        /// instance in ExcelComAppHolder; otherwise the base class does it. The thread culture is
        /// switched to the Office-feasible language, or en-US when none is set, and restored
        /// afterwards. The instance is created under ExcelComAppHolder.AppLock when absent, and is
        /// quit and cleared after each use.
        /// </summary>
        protected override void ResaveSourceToXlsm(string filePath, string savedXlsmPath)
        {
			if (!useAsposeForConversion(filePath) && !AppDefines.RunningInNonInteractiveEnvironment)
			{
				CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
				using (new GeneralDisposableBlock(() =>
				{
					System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(OfficeFeasibleLanguageProvider.OfficeFeasibleLanguage ?? "en-US");
				}, () =>
				{
					System.Threading.Thread.CurrentThread.CurrentCulture = currCulture;
				}))
				{
					lock (ExcelComAppHolder.AppLock)
					{
						if (ExcelComAppHolder.App == null)
						{
							ExcelComAppHolder.App = (ApplicationClassWrapper)((OfficeApplicationPool)ExcelApplicationPool.Instance).GetOfficeApplicationClass();
							ExcelComAppHolder.App.DisplayAlerts = false;
							ExcelComAppHolder.App.EnableEvents = false;
						}

						if (ExcelComAppHolder.App != null)
						{
							var saveFormat = XlFileFormatWrapper.xlOpenXMLWorkbookMacroEnabled;
							WorkbookWrapper wb = null;
							// The workbook is closed and Excel quit even when opening or saving throws.
							try
							{
								wb = ExcelComAppHolder.App.Workbooks.Open(filePath, ReadOnly: true);
								wb.SaveAs(savedXlsmPath, saveFormat, Accessmode: XlSaveAsAccessModeWrapper.xlNoChange);
							}
							finally
							{
								wb?.Close(false);
								ExcelComAppHolder.App.Quit();
								ExcelComAppHolder.App = null;
							}
						}
					}

					// Runs only after a successful resave, still under the temporary culture.
					filterConfig.FinalizeBasicCommandOptions();
				}
			}
			else
			{
				base.ResaveSourceToXlsm(filePath, savedXlsmPath);
			}
        }

		/// <summary>
		/// Called as segment-part IDs are assigned. It takes the part's characters out of the
		/// buffer and, in the .mrd, replaces the same text in the originating cell or shape with
		/// the ID, so export can later find the label there. Returns context, structural context
		/// and comment for cell parts, only a structural context of "Global!" plus the ID for shape
		/// parts, and null for "L0", whose characters are simply discarded.
		/// </summary>
		protected override SegmentPartInfo ReplaceCurrentSegmentPartWithID(string segmentPartStringID, int length, int offset)
		{
			if (this.filterConfig.ImportType == MSExcelFilterConfiguration.MSExcelImportType.ImportExcel
				&&
				excelIsAvaliable())
			{
				// IDs are one letter followed by a number, so L12 gives 12; the highest number is
				// kept in maxid.
				int n = Convert.ToInt32(segmentPartStringID.Substring(1));
				if (n > maxid)
					maxid = n;

				SegmentPartInfo info = new SegmentPartInfo();

				// offset + length is mapped to a buffer index. A negative index means fewer
				// characters are buffered than expected, so length is shortened by that amount and
				// reading starts at index 0.
				int i = buffer.GetIndexOfChar(offset + length);
				if (i < 0)
				{
					// EOF was not in buffer or EOF was not read yet.
					length += i;
					i = 0;
				}

				if (segmentPartStringID == "L0")
				{
					buffer.ClearBufferUntil(i + length);
					return null;
				}

				// The first character's owner decides which cell or shape is edited; the
				// characters up to the end of the part are removed from the buffer once copied.
				LetterItem lindex = buffer[i];
				string s = "";
				for (int j = 0; j < length; j++)
				{
					s += buffer[i + j].Char.ToString();
				}
				buffer.ClearBufferUntil(i + length); //saving the memory
				if (lindex.Cell == null)
				{
					if (lindex.Shp != null)
					{
						TextFrameWrapper tf = lindex.Shp.TextFrame;
						// The search restarts at 0 for a new text frame; within the same frame it
						// continues after the previous label, so repeated text is matched in
						// order.
						if (lastProcessedtf != tf)
						{
							lastProcessedtrPos = 0;
						}
						int kkk = GetTextFrameText(tf).IndexOf(s, lastProcessedtrPos);
						if (kkk >= 0)
						{
							ReplaceTextFrameText(tf, kkk + 1, s.Length, segmentPartStringID);
							lastProcessedtrPos = kkk + segmentPartStringID.Length;
						}
						lastProcessedtf = tf;
					}
					info.structuralcontext = "Global!" + segmentPartStringID;

					return info;
				}

				// The same restart rule applies to cells, and a new cell also starts with longcell
				// off.
				if (lastProcessedCell != lindex.Cell)
				{
					longcell = false;
					lastProcessedtrPos = 0;
				}
				// The first occurrence of the part text at or after the search offset is replaced;
				// if there is none, the cell is left unchanged.
				string valueofcell = (string)lindex.Cell.Value;
				int kkk2 = valueofcell.IndexOf(s, lastProcessedtrPos);
				if (kkk2 < 0)
				{
					lastProcessedtrPos = 0;
				}
				else
				{
					ModifiedRange mr;
					mr.range = lindex.Cell;
					// The preview later pads the cell by this shortening. Replacing a 20-character
					// part with L12 records 17; a part starting with '=' is scaled by 1.5, which
					// gives 25.
					mr.numOfRemovedChars = s.Length - segmentPartStringID.Length;
					if (s[0] == '=')
						mr.numOfRemovedChars = (int)((double)mr.numOfRemovedChars * 1.5);
					// The list is kept only in interactive runs.
					ModifiedRangeList?.Add(mr);

					// Once the cell text minus the shortening is 255 characters or more, this and
					// later replacements in the same cell splice the whole value as a string;
					// shorter cells are edited through Characters.
					if (!longcell && lindex.Cell.Value.GetType() == typeof(string) && ((string)lindex.Cell.Value).Length - mr.numOfRemovedChars >= 255)
					{
						longcell = true;
					}
					if (longcell)
					{
						lindex.Cell.Value = valueofcell.Substring(0, kkk2) + segmentPartStringID + valueofcell.Substring(kkk2 + s.Length);
					}
					else
					{
						lindex.Cell.GetCharacters(kkk2 + 1, s.Length).Text = segmentPartStringID;
					}
				}
				// The next search in this object starts after the inserted ID.
				lastProcessedtrPos = kkk2 + segmentPartStringID.Length;
				lastProcessedCell = lindex.Cell;

				info.context = GetContextForCell(lindex.Cell);
				// With context IDs the context also serves as the structural context; otherwise
				// the cell location string is used.
				if (filterConfig.UseContextIDs)
				{
					info.structuralcontext = info.context;
				}
				else
				{
					info.structuralcontext = GetCellLocationString(lindex);
				}
				info.comment = GetCommentForCell(lindex.Cell);

				return info;
			}
			else
				return base.ReplaceCurrentSegmentPartWithID(segmentPartStringID, length, offset);
		}

		/// <summary>
		/// Builds "Worksheet" plus the 1-based index of the cell's sheet among the application's
		/// worksheets, then "!", the column number, "," and the row number: C5 on the second sheet
		/// gives Worksheet2!3,5.
		/// </summary>
		private static string GetCellLocationString(LetterItem l)
		{
			int j = 1;
			while (j <= l.Cell.Application.Worksheets.Count)
			{
				if (l.Cell.Worksheet.Equals(l.Cell.Application.Worksheets[j]))
				{
					break;
				}
				j++;
			}
			string s = "Worksheet" + j.ToString() + "!" + l.Cell.Column.ToString() + "," + l.Cell.Row.ToString();
			return s;
		}

		/// <summary>
		/// Drops the walk state, then closes both workbooks without saving and quits both Excel
		/// instances, releasing each COM object. Errors are ignored, except that a failure to close
		/// the .mrd is rethrown as an error saving it, after the finally block has quit its
		/// instance. Anything the .mrd must keep has to be saved before this call. The final
		/// garbage collection lets remaining COM wrappers be finalized.
		/// </summary>
		public void CloseExcel()
		{
			if (!closed)
			{
				buffer = null;
				lastProcessedtf = null;
				lastProcessedCell = null;
				shapeListForCurrentWorksheet = null;

				// The source instance is quit only when a source workbook was open.
				if (sourceWorkbook != null)
				{
					try
					{
						sourceWorkbook.Close(false);
						sourceWorkbook.ReleaseComObject();
						sourceWorkbook = null;
					}
					catch
					{
					}
					try
					{
						sourceApp.Quit();
						sourceApp.ReleaseComObject();
						sourceApp = null;
					}
					catch
					{
					}
				}
				if (destWorkbook != null)
				{
					try
					{
						destWorkbook.Close(false);
						destWorkbook.ReleaseComObject();
						destWorkbook = null;
					}
					catch (System.Exception e)
					{
						try
						{
							destWorkbook.ReleaseComObject();
						}
						catch
						{
						}
						destWorkbook = null;
						string msg = "There was an error while saving the .mrd file.";
						if(!AppDefines.RunningInNonInteractiveEnvironment)
							throw new Exception(msg, e);
						else
							throw new Exception(msg);
					}
					finally
					{
						// Excel is quit also when closing the workbook failed.
						try
						{
							destApp.Quit();
							destApp.ReleaseComObject();
							destApp = null;
						}
						catch
						{
						}
					}
				}
				GC.Collect();
				GC.WaitForPendingFinalizers();
				closed = true;
			}
		}

		/// <summary>
		/// Finishes an interop import: writes the info sheet, saves the .mrd and polls every 10 ms
		/// until Excel reports it saved, returning early on cancellation. Interactive runs then
		/// build the HTML preview when requested, reporting preview failures as messages instead of
		/// failing the import. CloseExcel runs in the finally block either way.
		/// </summary>
		public override void ImportFinished()
		{
			if (this.filterConfig.ImportType == MSExcelFilterConfiguration.MSExcelImportType.ImportExcel
				&&
				excelIsAvaliable())
			{
				try
				{
					if (destWorkbook != null)
					{
						WriteSpecInfo();
						destWorkbook.Save();
						while (!destWorkbook.Saved)
						{
							if (base.Cancelled)
								return;
							Thread.Sleep(10);
						}
						if (!AppDefines.RunningInNonInteractiveEnvironment)
						{
							try
							{
								if (createPreview)
									CreateHTMLPreviewFiles();
							}
							catch (Exception e)
							{
								AddMessageToProgressDlg(RentaZoResourceManager.Instance.GetString("DocConverters.CreatePreviewFilesError") + e.Message, true);
							}
						}
					}
				}
				finally
				{
					CloseExcel();
				}
			}
			else
				base.ImportFinished();
		}

		/// <summary>
		/// Tag filling is not supported in the interop path and throws.
		/// </summary>
		public override ExITag FillTag(ExITag tagToBeFilled)
		{
			if (this.filterConfig.ImportType == MSExcelFilterConfiguration.MSExcelImportType.ImportExcel
				&&
				excelIsAvaliable())
			{
				throw new ApplicationException("this is not supported");
			}
			else
				return base.FillTag(tagToBeFilled);
		}

		/// <summary>
		/// Renders the .mrd as HTML and turns its per-sheet pages into preview files in a .preview
		/// folder inside the working directory, moving progress from half of MaxProgress upward and
		/// setting it to 1000 at the end. Excel is closed once the HTML is saved, so the .mrd
		/// workbook is no longer open afterwards.
		/// </summary>
		private void CreateHTMLPreviewFiles()
		{
			AddMessageToProgressDlg(RentaZoResourceManager.Instance.GetString("Import.CreatePreview"), false);
			ProgressN = (int)(MaxProgress * 0.5);
			// Cells shortened by labels are padded with '¦' characters, 1.4 times the recorded
			// shortening, stopping once the text would pass 254 characters. For example, 17
			// removed characters in a 10-character cell give 23 padding characters. Positions past
			// the end that Excel rejects are ignored.
			if (ModifiedRangeList.Count > 0)
			{
				for (int i = ModifiedRangeList.Count - 1; i >= 0; i--)
				{
					ModifiedRange range = ModifiedRangeList[i];
					StringBuilder sb = new StringBuilder();
					if (range.numOfRemovedChars > 0)
					{
						int length = ((string)range.range.Text).Length;
						for (int j = 0; j < (int)(range.numOfRemovedChars * 1.4); j++)
						{
							if (j + length > 253)
								break;
							sb.Append('¦');
						}
						try
						{
							range.range.GetCharacters(length + 1, 0).Text = sb.ToString();
						}
						catch //insert to a non existent place
						{

						}
					}
				}
			} ProgressN = (int)(MaxProgress * 0.55);
			string dir = workingDirectory + System.IO.Path.DirectorySeparatorChar.ToString() +
									 workingFileName + ".preview";

			if (!this.FileSystem.Directory.Exists(dir))
				this.FileSystem.Directory.CreateDirectory(dir);


			int numOfSheets = destWorkbook.Worksheets.Count;

			string remd = System.IO.Path.Combine(dir, System.IO.Path.GetFileName(System.IO.Path.GetRandomFileName()));
			remd = System.IO.Path.ChangeExtension(remd, "html");
			try
			{
				destWorkbook.SaveAs(remd, ExcelWrappers.XlFileFormatWrapper.xlHtml, System.Reflection.Missing.Value,
					System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
					ExcelWrappers.XlSaveAsAccessModeWrapper.xlExclusive, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
					System.Reflection.Missing.Value, System.Reflection.Missing.Value);

				// Saving is polled every 300 ms until Excel reports the workbook saved, up to
				// PreviewCreationTimoutHelper.DefaultTimeout. On a timeout or any save error,
				// progress is set to 1000, Excel is closed and the exception is rethrown.
				DateTime closeTime = DateTime.Now.Add(PreviewCreationTimoutHelper.DefaultTimeout);

				while (!destWorkbook.Saved)
				{
					if (base.Cancelled)
						return;
					if (DateTime.Now > closeTime)
					{
						throw new Exception("Preview creation timed out.");
					}
					Thread.Sleep(300);
				}
			}
			catch
			{
				ProgressN = 1000;
				CloseExcel();
				throw;
			}

			RemoveUnnecessaryPrevFiles(dir);
			ProgressN = (int)(MaxProgress * 0.6);

			CloseExcel();

			bool singleSheet = true;

			// Supporting files are looked for in a folder named after the HTML file with an
			// underscore suffix, or failing that a hyphen suffix. Its files are moved into the
			// preview folder, and .htm names gain an 'l'. Pages whose path contains "sheet" become
			// .htmlp previews, each taking an equal share of 40 percent of MaxProgress, and every
			// HTML page is then deleted and the folder removed.
			string filesdir = dir + System.IO.Path.DirectorySeparatorChar.ToString() + System.IO.Path.GetFileNameWithoutExtension(remd);
			string[] dirs = this.FileSystem.Directory.GetDirectories(System.IO.Path.GetDirectoryName(filesdir), System.IO.Path.GetFileName(filesdir) + "_*");
			if (dirs.Length == 0)
			{
				dirs = this.FileSystem.Directory.GetDirectories(System.IO.Path.GetDirectoryName(filesdir), System.IO.Path.GetFileName(filesdir) + "-*");
			}
			if (dirs.Length > 0)
			{
				int index = dirs[0].LastIndexOf(System.IO.Path.GetFileName(filesdir));
				string suffix = dirs[0].Substring(index) + "/";
				float ProgressStep = (float)(MaxProgress * 0.4 / numOfSheets);
				float done = 0;
				foreach (string file in this.FileSystem.Directory.GetFiles(dirs[0]))
				{
					if (base.Cancelled)
						return;
					string newName = dir + System.IO.Path.DirectorySeparatorChar.ToString() + System.IO.Path.GetFileName(file);
					if (System.IO.Path.GetExtension(newName) == ".htm")
						newName += "l";

					if (System.IO.Path.GetExtension(newName) == ".html")
					{
						if (file.IndexOf("sheet") >= 0) //only sheets are of use
						{
							Encoding enc = DetectEncoding(file);
							Convert2Htmlp(file, newName + "p", enc, SourceType.PREVIEW, suffix, (float)(MaxProgress / 2 + ProgressStep * done), (float)(MaxProgress / 2 + ProgressStep * (done + 1)), null);
							done++;
							singleSheet = false;
						}
						this.FileSystem.File.Delete(file);  //deletes html - each preview is deleted as they are not need anymore
					}
					else
					{
						if (this.FileSystem.File.Exists(newName))
							this.FileSystem.File.Delete(newName);
						IOHelper.MoveFileRetry(file, newName);
					}

				}
				this.FileSystem.Directory.Delete(dirs[0]);
			}

			// When no sheet page was converted, the main HTML file is converted instead; the main
			// file is deleted in either case.
			if (singleSheet)
			{
				string tmpFileName = filesdir + ".html";
				string newName = dir + System.IO.Path.DirectorySeparatorChar.ToString() + System.IO.Path.GetFileName(tmpFileName);
				Encoding enc = DetectEncoding(tmpFileName);
				Convert2Htmlp(tmpFileName, newName + "p", enc, SourceType.PREVIEW, "", ProgressN, 1000, null);
			}
			this.FileSystem.File.Delete(filesdir + ".html"); //the real multipage preview is deleted
			ProgressN = 1000;
		}

		/// <summary>
		/// Deletes every .mso file in the preview folder and its subfolders, ignoring files that
		/// cannot be deleted.
		/// </summary>
		private void RemoveUnnecessaryPrevFiles(string previewFolderName)
		{
			foreach (IFileInfo fi in this.FileSystem.DirectoryInfo.New(previewFolderName).GetFiles("*.mso", SearchOption.AllDirectories))
			{
				try
				{
					IOHelper.DeleteFileRetry(fi.FullName);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// It goes on the source, and gives back the next L tag string, and sets the new search index. 
		/// It'll give back an empty string, if it found no more L tag strings.
		/// </summary>
		/// <param name="src"></param>
		/// <param name="intcuridx"></param>
		/// <returns></returns>
		private string FindNextLab(string src, ref int intcuridx)
		{
			// The first 'L' at or after intcuridx decides the result: in "ab L12 c" from index 0
			// it returns "L12" and sets intcuridx to 6. If that 'L' is not followed by a digit, or
			// ends the text, an empty string is returned and intcuridx is left as it was.
			int intfoundidx;
			if ((intfoundidx = src.IndexOf('L', intcuridx)) == -1)
				return "";
			int intstart = intfoundidx;
			intfoundidx++;
			if (intfoundidx >= src.Length)
				return "";
			while (src[intfoundidx] >= '0' && src[intfoundidx] <= '9')
			{
				intfoundidx++;
				if (intfoundidx >= src.Length)
					break;
			}
			if (intstart + 1 == intfoundidx)
				return "";
			intcuridx = intfoundidx;
			return src.Substring(intstart, intfoundidx - intstart);
		}

		/// <summary>
		/// Moves the shared segment and part cursors forward until the current part's ID number
		/// equals searchlab (true), exceeds it (false), or the segments run out (false). A part
		/// ID's number is its leading digits, so part "12..." counts as 12. When the current
		/// segment has no part at currentsegpart, the cursor moves to the first part of the next
		/// segment. The cursors are passed by reference, so the search for the next label resumes
		/// where this one stopped, and labels are expected in increasing numeric order.
		/// </summary>
		private bool SegPartCoversLabel(ExSegmentCollection segments, ref int currentsegment, ref int currentsegpart, string searchlab)
		{
			if (currentsegment >= segments.Count)
				return false;
			ExSegment curSegment = segments[currentsegment];
			if (curSegment.SegmentParts.Length <= currentsegpart)
			{
				currentsegment++;
				if (currentsegment >= segments.Count)
					return false;
				curSegment = segments[currentsegment];
				currentsegpart = 0;
			}
			ExSegmentPart curSegmentPart = curSegment.SegmentParts[currentsegpart];
			int j = 0;
			while (curSegmentPart.PartID[j] >= '0' && curSegmentPart.PartID[j] <= '9')
			{
				j++;
				if (j >= curSegmentPart.PartID.Length)
					break;
			}
			string curlab = curSegmentPart.PartID.Substring(0, j);
			if (curlab == searchlab)
				return true;
			else if (Convert.ToInt32(curlab) < Convert.ToInt32(searchlab))
			{
				currentsegpart++;
				return SegPartCoversLabel(segments, ref currentsegment, ref currentsegpart, searchlab);
			}
			else
				return false;
		}

		/// <summary>
		/// Replaces a label in a cell with one segment part's translated text, or deletes the label
		/// when currentSegment is -1. The part's text runs from the previous part's pos, or 0, to
		/// its own pos. When the next part, in this segment or the next one, carries the same label
		/// number, the label is written back after the text so that part can be placed at the same
		/// spot. Formats overlapping the part are shifted to 1-based cell positions and added to
		/// cellformatting.
		/// </summary>
		private void ReplaceSegmentPartInCell(ExSegmentCollection sc, int currentSegment, int currentsegpart,
			RangeWrapper cell, string label)
		{
			string valueofcell = null;
			if (cell.Value != null)
				valueofcell = cell.Value.ToString();
			if (valueofcell == null)
				valueofcell = "";
			// Finds the last occurrence of the label that is not followed by a digit, so L1 is not
			// matched inside L12: an occurrence followed by a digit makes the search continue in
			// the text before it.
			int ii = 0;
			do
			{
				if (ii == 0)
					ii = valueofcell.LastIndexOf(label);
				else
					ii = valueofcell.Substring(0, ii).LastIndexOf(label);
			} while (valueofcell.Length != ii + label.Length && char.IsDigit(valueofcell[ii + label.Length]));

			if (currentSegment == -1) //has no translations, the tag must be removed
			{
				// Deletion goes through Characters only for positions below 256; otherwise, or
				// when that fails, the value is rebuilt without the label.
				if (ii < 256)
				{
					try
					{
						cell.GetCharacters(ii + 1, label.Length).Text = "";
					}
					catch
					{
						//if cell is protected can only be handled this way
						cell.Value = (valueofcell.Substring(0, ii) + valueofcell.Substring(ii + label.Length));
					}
				}
				else
				{
					cell.Value = (valueofcell.Substring(0, ii) + valueofcell.Substring(ii + label.Length));
				}
				return;
			}

			ExSegment curSegment = sc[currentSegment];
			int start = 0;
			if (currentsegpart > 0)
				start = curSegment.SegmentParts[currentsegpart - 1].pos;
			ExSegmentPart curSegmentPart = curSegment.SegmentParts[currentsegpart];

			// Check if the curSegmentPart is an opening L tag and the following one is a closing L tag.
			bool closing = false;
			if (curSegment.SegmentParts.Length > currentsegpart + 1)
			{
				if (curSegment.SegmentParts[currentsegpart + 1].PartID.Substring(0, label.Length - 1) == label.Substring(1))
					closing = true;
			}
			else if (sc.Count > (currentSegment + 1) && sc[currentSegment + 1].SegmentParts[0].PartID.Substring(0, label.Length - 1) == label.Substring(1))
				closing = true;

			string curstr = curSegment.Text.Substring(start, curSegmentPart.pos - start);
			// A result under 255 characters is written through Characters and checked, and any
			// error there, a failed check included, falls back to rebuilding the whole value.
			// Longer results are always written by rebuilding the value.
			if (valueofcell.Length - label.Length + curstr.Length < 255)
			{
				try
				{
					string curstr2 = "";

					// Text placed at the very start that begins with an apostrophe gets one more
					// in front, because a leading apostrophe is not kept as part of a cell's
					// value.
					if (curstr != "" && ii == 0)
					{
						if (curstr[0] == '\'') //curstr can't be empty
						{
							curstr2 = "'";
						}
					}


					if (!closing)
						cell.GetCharacters(ii + 1, label.Length).Text = curstr2 + curstr;
					else
						cell.GetCharacters(ii + 1, label.Length).Text = curstr2 + curstr + label;

					if (valueofcell[0] != '\'')
					{
						if (cell.GetCharacters(ii + 1, curstr.Length).Text != curstr)
						{
							//Excel error on very rare occasion
							throw new Exception("Excel error.");
						}
					}
					// After the label's last part, cell text starting with "!=" is a formula
					// stored as text on import; dropping the '!' makes it a formula again.
					if (!closing)
						if (cell.GetCharacters(1, 2).Text == "!=")
							cell.Formula = ((string)cell.Value).ToString().Substring(1);
				}
				catch
				{
					if (!closing)
						cell.Value = valueofcell.Substring(0, ii) + curstr + valueofcell.Substring(ii + label.Length);
					else
						cell.Value = valueofcell.Substring(0, ii) + curstr + label + valueofcell.Substring(ii + label.Length);
				}
			}
			else
			{
				if (!closing)
					cell.Value = valueofcell.Substring(0, ii) + curstr + valueofcell.Substring(ii + label.Length);
				else
					cell.Value = valueofcell.Substring(0, ii) + curstr + label + valueofcell.Substring(ii + label.Length);
			}
			// A part spanning 0 to 10 with a bold format from 2 of length 3, placed at ii = 4,
			// gives Start 2 + 4 - 0 + 1 = 7 and Length 3, which are cell characters 7 to 9.
			foreach (ExCharFormat f in curSegment.CharFormats)
			{
				if (f.Start < curSegmentPart.pos && f.Start + f.Length > start)
				{
					int start2 = f.Start;
					if (start2 < start)
						start2 = start;
					int end2 = f.Start + f.Length;
					if (end2 > curSegmentPart.pos)
						end2 = curSegmentPart.pos;
					start2 += ii - start + 1;
					end2 += ii - start + 1;
					if (end2 - start2 > 0)
					{
						ExCharFormat tmp = new ExCharFormat(f.FormatType);
						tmp.Start = start2;
						tmp.Length = end2 - start2;
						cellformatting.Add(tmp);
					}
				}
			}
		}

		/// <summary>
		/// Puts one translated segment part into a shape's text frame where its label is found,
		/// searching from the offset left by the previous part in the same frame; if the label is
		/// missing, the text is inserted at that offset instead. Formats overlapping the part are
		/// added to cellformatting with 0-based positions, and export adds 1 when applying them.
		/// </summary>
		private void AddSegmentPartToShape(ExSegment s, int currentsegpart, TextFrameWrapper tf, string curlab)
		{
			curlab = 'L' + curlab;
			int start = 0;
			if (currentsegpart > 0)
				start = s.SegmentParts[currentsegpart - 1].pos;
			ExSegmentPart sp = s.SegmentParts[currentsegpart];

			if (lastProcessedtf != tf)
			{
				lastProcessedtrPos = 0;
			}

			int pos = GetTextFrameText(tf).IndexOf(curlab, lastProcessedtrPos);

			if (pos > -1)
			{
				string cur = s.Text.Substring(start, sp.pos - start);

				// Parts of 256 characters or more go in as pieces of at most 254. The label is
				// replaced with '@', and each pass inserts a piece at that point, followed by a
				// new '@' while text remains, then moves on by 254. For 600 characters the pieces
				// are 254, 254 and 92.
				if (cur.Length < 256)
				{
					//We may get a string to be inserted to Excel with length > 255
					ReplaceTextFrameText(tf, pos + 1, curlab.Length, s.Text.Substring(start, sp.pos - start));
				}
				else
				{
					int beginvalue = pos + 1;
					tf.Characters(beginvalue, curlab.Length).Text = "@";
					do
					{
						int segleng = cur.Length;
						if (segleng > 254)
							segleng = 254;
						string insert = cur.Substring(0, segleng);
						if (cur.Length > 254)
							insert += "@";
						tf.Characters(beginvalue, 1).Insert(insert);
						if (cur.Length > 254)
						{
							cur = cur.Substring(254);
							beginvalue += 254;
						}
						else
							cur = "";
					} while (cur.Length > 0);
				}
			}
			else
			{
				// When the label is missing, the character at the offset is read and passed to
				// Insert together with the part's text after it.
				string insert = tf.Characters(lastProcessedtrPos + 1, 1).Text;

				insert += s.Text.Substring(start, sp.pos - start);
				tf.Characters(lastProcessedtrPos + 1, 1).Insert(insert);

				pos = lastProcessedtrPos;
			}
			string test = GetTextFrameText(tf);
			// The next part in this frame is searched from the end of this part's text.
			lastProcessedtrPos = pos + sp.pos - start;
			lastProcessedtf = tf;

			foreach (ExCharFormat f in s.CharFormats)
			{
				if (f.Start < sp.pos && f.Start + f.Length > start)
				{
					int start2 = f.Start;
					if (start2 < start)
						start2 = start;
					int end2 = f.Start + f.Length;
					if (end2 > sp.pos)
						end2 = sp.pos;
					start2 += pos - start;
					end2 += pos - start;
					if (end2 - start2 > 0)
					{
						ExCharFormat tmp = new ExCharFormat(f.FormatType);
						tmp.Start = start2;
						tmp.Length = end2 - start2;
						cellformatting.Add(tmp);
					}
				}
			}
		}
		#endregion

		#region ExportDocumentMethods

		/// <summary>
		/// Interop export, interactive runs only; the command line gets
		/// DocFormatNotSupportedException. Reopens the .mrd unless it is still open, reads and
		/// removes the info sheet to restore the import options, then repeats the import walk,
		/// replacing every label in each valid cell or shape with the segment parts of that number
		/// and reapplying their formats. Finally the sheets are renamed from the leading name
		/// segments, visibility is restored, the workbook is saved to targetPath in xlNormal format
		/// and Excel is closed.
		/// </summary>
		public override void ExportDocument(ExSegmentCollection segmentedText, ExTranslationStatusCollection status, string targetPath, DocumentExportInfo docExportInfo, List<RentaZo.CoreStructures.TranslationRowImpl> rows = null)
		{
			if (this.filterConfig.ImportType == MSExcelFilterConfiguration.MSExcelImportType.ImportExcel
				&&
				excelIsAvaliable())
			{
				displayFormatWarningIfNeccesary(targetPath);
				if (!AppDefines.RunningInNonInteractiveEnvironment)//GUI
				{
					mrdOutputFileName = workingDirectory + "\\" + workingFileName + ".mrd";
					Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
					if (destWorkbook == null)
					{
						if (!AppDefines.RunningInNonInteractiveEnvironment)
						{
							destApp = new ApplicationClassWrapper();
						}
						else
						{
							destApp = (ApplicationClassWrapper)((OfficeApplicationPool)ExcelApplicationPool.Instance).GetOfficeApplicationClass();
							destApp.FeatureInstall = ExcelWrappers.MsoFeatureInstallWrapper.msoFeatureInstallOnDemand;

						}
						destApp.DisplayAlerts = false;
						destApp.EnableEvents = false;
						destWorkbook = destApp.Workbooks.Open(mrdOutputFileName, ReadOnly: false, Notify: false);
					}

					// Source references are dropped without closing; export works only on the
					// .mrd.
					sourceApp = null;
					sourceWorkbook = null;

					buffer = null;
					lastProcessedtf = null;

					string specinfo = GetAndDeleteSpecInfo();

					currentWorkSheet = 1;
					// Positions the walk on the first sheet; the right-to-left start column is set
					// again below once the stored direction is known.
					MeasureWorkSheet(ref currentWorkSheet, true, true);

					MaxProgress = segmentedText.Count;

					// Restores direction, formula setting, sheet-name count, visibility letters
					// and excluded ranges from the info text; the segment cursor starts right
					// after the sheet-name segments.
					int numOfSheets = processOptionString(ref specinfo);
					int pstart = numOfSheets;
					LinearizationDirOptions linearizationDir = filterConfig.LinearizationDir;
					if (linearizationDir == LinearizationDirOptions.RowsRightToLeft || linearizationDir == LinearizationDirOptions.ColumnsRightToLeft)
					{
						currentCol = maxCol;
					}

					// Suppresses the protection warning that IsValid would otherwise show during
					// export.
					protectionMessageShown = true;

					int cursedpart = 0;
					while (!Cancelled)
					{
						// Progress follows the index of the current segment.
						ProgressN = pstart;
						object xlObj;
						do
						{
							xlObj = getNextObject();
						} while (xlObj != null && !IsValid(xlObj));
						if (xlObj == null)
							break;
						if (xlObj is RangeWrapper)
						{
							RangeWrapper sel = (RangeWrapper)xlObj;
							string selstr = (string)sel.Value;
							bool findFormat = true;
							if (sel.HasFormula)
							{
								selstr = (string)sel.Formula;
								findFormat = false;
							}
							else
							{
								// Bold, italic and underline are cleared for the cell so that only
								// the translated formats are applied; if clearing fails, formats
								// are not applied to this cell.
								try
								{
									ExcelWrappers.FontWrapper f = sel.GetCharacters(1, 0).Font;
									f.Bold = false;
									f.Italic = false;
									f.Underline = false;
								}
								catch
								{
									findFormat = false;
								}
							}
							cellformatting = new ArrayList();
							int curpossel = 0;
							string previousLab;
							// Each label found in the cell text receives every segment part with
							// its number; a label with no such part is removed from the cell.
							while ((previousLab = FindNextLab(selstr, ref curpossel)) != "")
							{
								bool atleastoneplace = false;
								while (SegPartCoversLabel(segmentedText, ref pstart, ref cursedpart, previousLab.Substring(1)))
								{
									ReplaceSegmentPartInCell(segmentedText, pstart, cursedpart, sel, previousLab);
									atleastoneplace = true;
									cursedpart++;
								}
								if (!atleastoneplace)
									ReplaceSegmentPartInCell(null, -1, -1, sel, previousLab);
							}
							if (findFormat)
							{
								foreach (ExCharFormat c in cellformatting)
								{
									if (c.FormatType == ExCharFormatType.Bold)
									{
										sel.GetCharacters(c.Start, c.Length).Font.Bold = true;
									}
									if (c.FormatType == ExCharFormatType.Italic)
									{
										sel.GetCharacters(c.Start, c.Length).Font.Italic = true;
									}
									if (c.FormatType == ExCharFormatType.Underlined)
									{
										sel.GetCharacters(c.Start, c.Length).Font.Underline = true;
									}
								}
							}
						}
						if (xlObj is ShapeWrapper)
						{
							ShapeWrapper sel = (ShapeWrapper)xlObj;
							bool findFormat = true;
							string curstr = GetTextFrameText(sel.TextFrame);
							int numOfChar = 0;
							// Shape text is cleared of bold, italic and underline in 255-character
							// chunks; if that fails, formats are not applied to this shape.
							try
							{
								do
								{
									ExcelWrappers.FontWrapper f = sel.TextFrame.Characters(numOfChar + 1, 255).Font;
									f.Bold = ExcelWrappers.MsoTriStateWrapper.msoFalse;
									f.Italic = ExcelWrappers.MsoTriStateWrapper.msoFalse;
									f.Underline = false;
									numOfChar += 255;
								} while (curstr.Length > numOfChar);
							}
							catch
							{
								findFormat = false;
							}
							cellformatting = new ArrayList();
							int j = 0;
							for (; j < curstr.Length; j++)
							{
								if (curstr[j] == 'L')
									break;
							}
							int curposstr = 0;
							string previousLab;
							while ((previousLab = FindNextLab(curstr, ref curposstr)) != "")
							{
								previousLab = previousLab.Substring(1);
								// Shape labels are passed on without their 'L', which
								// AddSegmentPartToShape adds back.
								while (SegPartCoversLabel(segmentedText, ref pstart, ref cursedpart, previousLab))
								{
									AddSegmentPartToShape(segmentedText[pstart], cursedpart, sel.TextFrame, previousLab);
									cursedpart++;
								}
								j = curposstr + previousLab.Length;
								for (; j < curstr.Length; j++)
								{
									if (curstr[j] == 'L')
										break;
								}
							}
							if (findFormat)
							{
								foreach (ExCharFormat c in cellformatting)
								{
									if (c.FormatType == ExCharFormatType.Bold)
									{
										// Shape format positions are 0-based, hence the + 1.
										sel.TextFrame.Characters(c.Start + 1, c.Length).Font.Bold = ExcelWrappers.MsoTriStateWrapper.msoTrue;
									}
									if (c.FormatType == ExCharFormatType.Italic)
									{
										sel.TextFrame.Characters(c.Start + 1, c.Length).Font.Italic = ExcelWrappers.MsoTriStateWrapper.msoTrue;
									}
									if (c.FormatType == ExCharFormatType.Underlined)
									{
										sel.TextFrame.Characters(c.Start + 1, c.Length).Font.Underline = true;
									}
								}
							}
						}
					}

					// The first numOfSheets segments are the translated sheet names, in sheet
					// order. A name over 31 characters is cut to 31 with a warning, and a name
					// that cannot be assigned leaves the sheet's name unchanged, also with a
					// warning.
					for (int j = 1; j <= numOfSheets; j++)
					{
						string name = segmentedText[j - 1].Text;
						if (name.Length > 31)
						{
							string warningMessage = RentaZoResourceManager.Instance.GetString("DocConverters.XLS.SheetNameLengthProblem");
							warningMessage = string.Format(warningMessage, name);

							AddMessageToProgressDlg(warningMessage, true);
							name = name.Substring(0, 31);
						}
						try
						{
							destWorkbook.Worksheets[j].Name = name;
						}
						catch
						{
							string warningMessage = RentaZoResourceManager.Instance.GetString("DocConverters.XLS.SheetNameCannotBeAssigned");
							warningMessage = string.Format(warningMessage, name);
							AddMessageToProgressDlg(warningMessage, true);
						}
					}
					// An existing target file is removed first; a failed delete is ignored.
					if (this.FileSystem.File.Exists(targetPath))
					{
						try
						{
							this.FileSystem.File.Delete(targetPath);
						}
						catch
						{
						}
					}

					cellformatting = null;

					// The excluded ranges were loaded from the info sheet for this export and are
					// cleared here.
					filterConfig.ExcludedRangeList = null;
					// Visibility letters are applied in sheet order; sheets beyond the recorded
					// letters keep their current state.
					int m = 0;
					foreach (WorksheetWrapper ws in destWorkbook.Worksheets)
					{
						if (m >= visibilityString.Length)
							break;
						switch (visibilityString[m++])
						{
							case 'V': ws.Visible = ExcelWrappers.XlSheetVisibilityWrapper.xlSheetVisible; break;
							case 'H': ws.Visible = ExcelWrappers.XlSheetVisibilityWrapper.xlSheetHidden; break;
							case 'X': ws.Visible = ExcelWrappers.XlSheetVisibilityWrapper.xlSheetVeryHidden; break;
							default: break;
						}
					}
					try
					{
						destWorkbook.Worksheets[1].Activate();
					}
					catch
					{
						destWorkbook.Worksheets[1].Activate();
					}
					destWorkbook.SaveAs(targetPath, ExcelWrappers.XlFileFormatWrapper.xlNormal, System.Reflection.Missing.Value,
							System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
							ExcelWrappers.XlSaveAsAccessModeWrapper.xlExclusive, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
							System.Reflection.Missing.Value, System.Reflection.Missing.Value);
					// The save is polled every 10 ms, with no time limit, before Excel is closed.
					while (!destWorkbook.Saved)
					{
						Thread.Sleep(10);
					}
					CloseExcel();
				}
				else  //command line
				{
					throw new DocFormatNotSupportedException();
				}
			}
			else
				base.ExportDocument(segmentedText, status, targetPath, docExportInfo, rows);
		}

        /// <summary>
        /// In interactive runs where the check on the target path at the top returns false,
        /// converts the exported macro-enabled workbook to the target format through the shared
        /// Excel instance, under the same temporary culture and lock as ResaveSourceToXlsm;
        /// otherwise the base class does it. The format follows the target extension, compared
        /// case-insensitively: .xlsx, .xlsm, .xlsb, .csv and .xlt each have their own, and anything
        /// else is saved as xlExcel8.
        /// </summary>
        protected override void ResaveExportedToTarget(string exportedXlsmPath, string targetPath)
        {
			if (!useAsposeForConversion(targetPath) && !AppDefines.RunningInNonInteractiveEnvironment)
			{
				CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
				using (new GeneralDisposableBlock(() =>
				{
					System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(OfficeFeasibleLanguageProvider.OfficeFeasibleLanguage ?? "en-US");
				}, () =>
				{
					System.Threading.Thread.CurrentThread.CurrentCulture = currCulture;
				}))
				{
					lock (ExcelComAppHolder.AppLock)
					{
						if (ExcelComAppHolder.App == null)
						{
							ExcelComAppHolder.App = (ApplicationClassWrapper)((OfficeApplicationPool)ExcelApplicationPool.Instance).GetOfficeApplicationClass();
							ExcelComAppHolder.App.DisplayAlerts = false;
							ExcelComAppHolder.App.EnableEvents = false;
						}

						if (ExcelComAppHolder.App != null)
						{
							var saveFormat = XlFileFormatWrapper.xlExcel8;

							if (Path.GetExtension(targetPath).ToLowerInvariant() == ".xlsx")
								saveFormat = XlFileFormatWrapper.xlOpenXMLWorkbook;
							else if (Path.GetExtension(targetPath).ToLowerInvariant() == ".xlsm")
								saveFormat = XlFileFormatWrapper.xlOpenXMLWorkbookMacroEnabled;
							else if (Path.GetExtension(targetPath).ToLowerInvariant() == ".xlsb")
								saveFormat = XlFileFormatWrapper.xlExcel12;
							else if (Path.GetExtension(targetPath).ToLowerInvariant() == ".csv")
								saveFormat = XlFileFormatWrapper.xlCSV;
							else if (Path.GetExtension(targetPath).ToLowerInvariant() == ".xlt")
								saveFormat = XlFileFormatWrapper.xlTemplate;

							var wb = openExportedWB(exportedXlsmPath);
							wb.SaveAs(targetPath, saveFormat, Accessmode: XlSaveAsAccessModeWrapper.xlNoChange);
							wb.Close(false);
							ExcelComAppHolder.App.Quit();
							ExcelComAppHolder.App = null;

							// Delete tmp if the file extension was not correct
							if (string.IsNullOrEmpty(Path.GetExtension(targetPath)))
							{
								// Without an extension the saved file may appear as targetPath
								// plus .xls; if such a file was created within the last 0.1
								// minutes, that is 6 seconds, it replaces targetPath.
								var fic = this.FileSystem.FileInfo.New(targetPath + ".xls");
								if (fic.Exists && fic.CreationTime.AddMinutes(0.1) > DateTime.Now)
								{
									IOHelper.DeleteFileRetry(targetPath);
									IOHelper.MoveFileRetry(fic.FullName, targetPath);
								}
							}
						}
					}
				}
			}
			else
			{
				base.ResaveExportedToTarget(exportedXlsmPath, targetPath);
			}
		}

		/// <summary>
		/// Opens the exported workbook read-only; if a COM error leaves no workbook, the file is
		/// renamed to an .xlsx extension and opened again, and any error there propagates.
		/// </summary>
		private WorkbookWrapper openExportedWB(string macroEnabledfilePath)
		{
			var wb = (WorkbookWrapper)null;
			try
			{
				wb = openWBFromFile(wb, macroEnabledfilePath);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
			if (wb == null)
			{
				var tmpSIfile = Path.ChangeExtension(macroEnabledfilePath, "xlsx");
				this.FileSystem.File.Move(macroEnabledfilePath, tmpSIfile);
				wb = openWBFromFile(wb, tmpSIfile);
			}
			return wb;
		}

		/// <summary>
		/// Opens the file read-only in the shared ExcelComAppHolder instance.
		/// </summary>
		private static WorkbookWrapper openWBFromFile(WorkbookWrapper actWB, string wbPath)
		{
			actWB = ExcelComAppHolder.App.Workbooks.Open(wbPath, ReadOnly: true);
			return actWB;
		}

		/// <summary>
		/// Parses the info text after its leading '#' has been removed. For "0T3VVH;0;": direction
		/// 0, formulae included, the digits from index 2 give 3 sheet names, the letters up to the
		/// first ';' give the visibility "VVH", and the range list after it is empty. The direction
		/// is read as a single digit.
		/// </summary>
		private int processOptionString(ref string s) // Return numberOfWorksheets.
		{
			filterConfig.LinearizationDir = (LinearizationDirOptions)(s[0] - '0');
			filterConfig.IncludeFormulae = s[1] == 'T';

			int f = 2;
			int last = s.IndexOf(';', f);
			int l = f, numOfSheets;

			do
			{
				while (char.IsDigit(s[l++]))
					;
				l--; // To cut before the Visibility's first letter.
				numOfSheets = Convert.ToInt32(s.Substring(f, l - f), 10);
				visibilityString = s.Substring(l, last - l);
				filterConfig.ExcludedRangeList = ReadRangeList(s, last += 1);
			} while (false);
			return numOfSheets;
		}

		/// <summary>
		/// Reads A1 of the info sheet, which is expected to be the last worksheet; if the last
		/// sheet has another name, the info is written now from the current options. The first
		/// sheet is activated before deletion; if deletion fails, A1 is blanked and the sheet is
		/// made very hidden. Returns the text without its leading '#'.
		/// </summary>
		private string GetAndDeleteSpecInfo()
		{
			WorksheetWrapper sheet = destWorkbook.Worksheets[destWorkbook.Worksheets.Count];
			if (sheet.Name != "MemoQinfo")
				WriteSpecInfo();
			sheet = destWorkbook.Worksheets[destWorkbook.Worksheets.Count];
			try
			{
				sheet.Activate();
			}
			catch
			{
				sheet.Activate();
			}
			RangeWrapper cell = destApp.get_Range("$A$1", "$A$1");
			string s = (string)cell.Value;
			destWorkbook.Worksheets[1].Activate();
			try
			{
				sheet.Delete();
			}
			catch
			{
				cell.Value = "";
				sheet.Visible = ExcelWrappers.XlSheetVisibilityWrapper.xlSheetVeryHidden;
			}
			return s.Substring(1);
		}
		#endregion

		/// <summary>
		/// Closes Excel and deletes the .mrd, ignoring a failed delete.
		/// </summary>
		public override void Cancel()
		{
			CloseExcel();

			if (this.FileSystem.File.Exists(mrdOutputFileName))
			{
				try
				{
					this.FileSystem.File.Delete(mrdOutputFileName);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Serializes access to the cached availability probe.
		/// </summary>
		static bool excelIsAvaliable()
		{
			lock (syncRoot)
				return excelIsAvailableCore();
		}
		/// <summary>
		/// On the first call, an Excel instance is taken from the pool, quit and released, and
		/// success means Excel is available. The result, a failure included, is cached for every
		/// later call.
		/// </summary>
		private static bool excelIsAvailableCore()
		{
			if (!excelIsAvailableDetermined)
			{
				try
				{
					ApplicationClassWrapper app = (ApplicationClassWrapper)((OfficeApplicationPool)ExcelApplicationPool.Instance).GetOfficeApplicationClass();
					app.Quit();
					app.ReleaseComObject();
					excelIsAvaliableFlag = true;
				}
				catch
				{
					excelIsAvaliableFlag = false;
				}
				excelIsAvailableDetermined = true;
			}
			return excelIsAvaliableFlag;
		}

		/// <summary>
		/// Builds a range from the first area of excelRange only, as an A1-style address on
		/// sheetname.
		/// </summary>
		static MyRange CreateRange(RangeWrapper excelRange, string sheetname)
		{
			return new MyRange(excelRange.Areas[1].GetAddress(ReferenceStyle: ExcelWrappers.XlReferenceStyleWrapper.xlA1), sheetname);
		}
	}
}
