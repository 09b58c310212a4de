using System.Collections;

namespace RentaZo.DocConverters.MSExcel
{
	/// <summary>
	/// The order in which the cells of a sheet are read. The value is stored as one digit.
	/// </summary>
	public enum LinearizationDirOptions
	{
		RowsLeftToRight = 0,
		RowsRightToLeft = 1,
		ColumnsLeftToRight = 2,
		ColumnsRightToLeft = 3
	}

	public enum CommentTypes
	{
		NoComment,
		GeneralComment,
		AdvancedSettings
	}

	/// <summary>
	/// What the Excel filter imports and how. The range lists hold MyRange items.
	/// </summary>
	public class MSExcelFilterConfiguration
	{
		public enum MSExcelImportType
		{
			ImportExcel
		}

		public MSExcelImportType ImportType { get; set; } = MSExcelImportType.ImportExcel;
		public bool IncludeHiddenWorksheets { get; set; }
		public bool IncludeFormulae { get; set; }
		public bool IncludeSheetNames { get; set; }
		public LinearizationDirOptions LinearizationDir { get; set; }
		public ArrayList ExcludedRangeList { get; set; } = new ArrayList();

		public CommentTypes CommentType { get; set; }
		/// <summary>The comment cell of every cell, relative to A1 (see MyRange.AddCommentCell).</summary>
		public string GeneralComment { get; set; }
		public ArrayList NoCommentRanges { get; set; } = new ArrayList();
		public ArrayList AdvCommentRules { get; set; } = new ArrayList();

		public bool UseContextIDs { get; set; }
		public ArrayList NoContextRanges { get; set; } = new ArrayList();
		public ArrayList AdvContextRules { get; set; } = new ArrayList();

		/// <summary>Gives every range list that was left null (after an export, for example) an empty list.</summary>
		public void FinalizeBasicCommandOptions()
		{
			ExcludedRangeList = ExcludedRangeList ?? new ArrayList();
			NoCommentRanges = NoCommentRanges ?? new ArrayList();
			AdvCommentRules = AdvCommentRules ?? new ArrayList();
			NoContextRanges = NoContextRanges ?? new ArrayList();
			AdvContextRules = AdvContextRules ?? new ArrayList();
		}
	}
}
