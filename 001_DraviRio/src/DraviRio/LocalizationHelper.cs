using System.Globalization;
using System.Resources;

namespace DraviRio
{
    /// <summary>
    /// The plug-in's own user-visible strings, looked up by key from Strings.resx. An unknown key
    /// comes back as itself.
    /// </summary>
    internal class LocalizationHelper
    {
        public static LocalizationHelper Instance { get; } = new LocalizationHelper();

        private readonly ResourceManager resources = new ResourceManager("DraviRio.Strings", typeof(LocalizationHelper).Assembly);

        public string GetResourceString(string key)
        {
            return resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }
}
