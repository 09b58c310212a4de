/*
 * Moves and deletes files and retries when the file is still locked. Each public method wraps its
 * File call in retry, which tries up to ten times with a 100 ms pause between tries.
 */
using System;
using System.IO;
using System.Threading;

namespace Kilgray.Utils
{
    /// <summary>
    /// File moves and deletes that retry for a while when another process still holds the file.
    /// </summary>
    public static class IOHelper
    {
        private const int retryCount = 10;
        private const int retryDelayMs = 100;

        public static void MoveFileRetry(string sourcePath, string targetPath)
        {
            retry(() => File.Move(sourcePath, targetPath));
        }

        public static void DeleteFileRetry(string path)
        {
            retry(() => File.Delete(path));
        }

        private static void retry(Action action)
        {
            // The when-filter lets the tenth failure, or any other exception type, propagate at
            // once, so the longest wait is nine pauses, 900 ms.
            for (int i = 1; ; i++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex) when (i < retryCount && (ex is IOException || ex is UnauthorizedAccessException))
                {
                    Thread.Sleep(retryDelayMs);
                }
            }
        }
    }
}
