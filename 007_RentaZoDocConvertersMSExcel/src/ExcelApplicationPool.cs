/*
 * Supplies the Excel application objects: the inherited GetOfficeApplicationClass calls
 * CreateApplicationClass, so each request gets a new ApplicationClassWrapper.
 */
using RentaZo.DocConverterFramework.Sdk;
using RentaZo.DocConverters.ExcelInteropWrappers;

namespace RentaZo.DocConverters.MSExcel
{
	/// <summary>Hands out Excel instances.</summary>
	public class ExcelApplicationPool : OfficeApplicationPool
	{
		public static ExcelApplicationPool Instance { get; } = new ExcelApplicationPool();

		protected override object CreateApplicationClass()
		{
			return new ApplicationClassWrapper();
		}
	}
}
