using System;
using System.Diagnostics;
using System.IO;

namespace RentaZo.TranslationEnvironment.Common
{
    public static class HelpHelper
    {
        /// <summary>
        /// Opens the topic's page from the Help folder beside the program with the desktop's viewer
        /// (xdg-open: the program runs under Mono on Linux).
        /// </summary>
        public static void ShowHelp(string topic)
        {
            string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", topic);
            Process.Start("xdg-open", "\"" + page + "\"");
        }
    }
}
