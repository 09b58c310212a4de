using System.IO;

namespace Kilgray.Utils
{
    public static class TempPathHelper
    {
        /// <summary>
        /// The user's temp folder, with its trailing separator.
        /// </summary>
        public static string GetTempPathC()
        {
            return Path.GetTempPath();
        }
    }
}
