namespace RentaZo.DocConverters.MSExcel
{
	/// <summary>The culture Office is to work in while converting, or null for en-US.</summary>
	public static class OfficeFeasibleLanguageProvider
	{
		public static string OfficeFeasibleLanguage { get; set; }
	}
}
