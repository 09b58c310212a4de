using System.Globalization;
using System.Resources;

namespace RentaZo.Common
{
    /// <summary>
    /// The program's user-visible strings, looked up by key from Strings.resx.
    /// </summary>
    public class RentaZoResourceManager
    {
        public static RentaZoResourceManager Instance { get; } = new RentaZoResourceManager();

        private readonly ResourceManager resources = new ResourceManager("RentaZo.Common.Strings", typeof(RentaZoResourceManager).Assembly);

        public string GetString(string key)
        {
            return resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }
}
