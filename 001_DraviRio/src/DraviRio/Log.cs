using System;
using System.IO;

namespace DraviRio
{
    /// <summary>
    /// The plug-in's own log: when enabled, one line per step is appended to TortaliaMT.log in the
    /// configured folder, tagged with the lookup session and the request.
    /// </summary>
    internal static class Log
    {
        private static readonly object logLock = new object();
        private static string logFolder = Kilgray.Utils.TempPathHelper.GetTempPathC();

        public static bool isLog;

        // Set once per lookup session by the engine.
        public static string sessionID = string.Empty;

        public static string LogFilePath => Path.Combine(logFolder, "TortaliaMT.log");

        public static void InitializeLog(TortaliaMTOptions options)
        {
            isLog = options.GeneralSettings.logEnabled;
            if (!string.IsNullOrEmpty(options.GeneralSettings.logPath))
                logFolder = options.GeneralSettings.logPath;
        }

        public static void AddLog(string message, string logMessageTracker)
        {
            if (!isLog)
                return;

            lock (logLock)
            {
                try
                {
                    Directory.CreateDirectory(logFolder);
                    File.AppendAllText(LogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{sessionID}] [{logMessageTracker}] {message}{Environment.NewLine}");
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Kilgray.Utils.Log.WriteError("Tortalia log could not be written: " + ex.Message);
                }
            }
        }
    }
}
