namespace RentaZo.DocConverters.MSExcel.XLSX.Interop
{
	/// <summary>The Open XML workbook converter whose resaving goes through Excel.</summary>
	public class XLSXInteropConverter : XLSXConverter
	{
	}
}
