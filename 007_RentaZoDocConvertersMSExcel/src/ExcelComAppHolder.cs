using RentaZo.DocConverters.ExcelInteropWrappers;

namespace RentaZo.DocConverters.MSExcel
{
	/// <summary>The one Excel instance used for resaving, and the lock that guards it.</summary>
	public static class ExcelComAppHolder
	{
		public static readonly object AppLock = new object();

		public static ApplicationClassWrapper App { get; set; }
	}
}
