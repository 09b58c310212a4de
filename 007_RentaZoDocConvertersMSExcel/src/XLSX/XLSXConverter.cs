namespace RentaZo.DocConverters.MSExcel.XLSX
{
	/// <summary>The converter for the Open XML workbooks that the Excel converters resave to.</summary>
	public class XLSXConverter
	{
	}
}
