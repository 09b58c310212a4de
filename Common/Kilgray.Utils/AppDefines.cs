namespace Kilgray.Utils
{
    public static class AppDefines
    {
        /// <summary>
        /// True when no user can answer a dialog (server, command line); false unless the program sets it.
        /// </summary>
        public static bool RunningInNonInteractiveEnvironment { get; set; }
    }
}
