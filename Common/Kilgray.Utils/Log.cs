/*
 * Appends timestamped INFO or ERROR lines to a log file in the temp folder. Both public methods go
 * through write, which lets only one append run at a time through a single lock.
 */
using System;
using System.IO;

namespace Kilgray.Utils
{
    /// <summary>
    /// The program's general log: one timestamped line per call, appended to RentaZo.log in the temp folder.
    /// </summary>
    public static class Log
    {
        private static readonly object logLock = new object();

        private static readonly string logFilePath = Path.Combine(TempPathHelper.GetTempPathC(), "RentaZo.log");

        public static void WriteInfo(string message)
        {
            write("INFO", message);
        }

        public static void WriteError(string message)
        {
            write("ERROR", message);
        }

        private static void write(string level, string message)
        {
            lock (logLock)
            {
                try
                {
                    // An IOException, such as the file being held by another process, drops the
                    // line instead of failing the caller. Other exceptions still propagate.
                    File.AppendAllText(logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
