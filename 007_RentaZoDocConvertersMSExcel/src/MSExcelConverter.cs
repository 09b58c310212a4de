using System;
using System.IO;
using RentaZo.Common;
using RentaZo.DocConverterFramework.Sdk;

namespace RentaZo.DocConverters.MSExcel
{
	/// <summary>
	/// Base of the Excel converters: the filter settings and the Excel objects of the source.
	/// </summary>
	public abstract class MSExcelConverter : CharacterBasedConverterBase
	{
		/// <summary>The formats the converter saves through Excel.</summary>
		private static readonly string[] excelFormats = { ".xls", ".xlt", ".xlsx", ".xlsm", ".xlsb", ".csv" };

		public MSExcelFilterConfiguration filterConfig = new MSExcelFilterConfiguration();

		protected object sourceWorkbookCom;
		protected object sourceAppCom;

		protected abstract bool IsExcelInteropAvailable();

		protected abstract XLSX.XLSXConverter CreateXLSXConverter();

		/// <summary>The conversion library is not available, so only Excel converts.</summary>
		protected bool useAsposeForConversion(string path)
		{
			return false;
		}

		protected virtual void ResaveSourceToXlsm(string filePath, string savedXlsmPath)
		{
			throw new DocFormatNotSupportedException();
		}

		protected virtual void ResaveExportedToTarget(string exportedXlsmPath, string targetPath)
		{
			throw new DocFormatNotSupportedException();
		}

		/// <summary>Warns when the file is in none of the formats the converter saves through Excel.</summary>
		protected void displayFormatWarningIfNeccesary(string path)
		{
			if (Array.IndexOf(excelFormats, Path.GetExtension(path).ToLowerInvariant()) < 0)
			{
				AddMessageToProgressDlg(string.Format(RentaZoResourceManager.Instance.GetString("DocConverters.XLS.FormatWarning"), Path.GetFileName(path)), true);
			}
		}
	}
}
