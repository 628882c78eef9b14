using System;
using System.Globalization;
using System.IO;

namespace ZenveRix.Utils
{
    /// <summary>
    /// Appends error reports to a log file in the temp folder, one dated line each, for example
    /// "2026-12-14 13:05:00 E103 message".
    /// </summary>
    class Logger
    {
        private static readonly Logger instance_ = new Logger();

        /// <summary>
        /// Print runs on Revit's thread and on the shot worker thread, so appends are serialized.
        /// </summary>
        private readonly object lock_ = new object();

        public static Logger Instance => instance_;

        private Logger()
        {
        }

        /// <summary>
        /// Line breaks in the message become spaces, so each report stays on one line. Callers log
        /// from their catch blocks, so a file that cannot be written is ignored rather than thrown.
        /// </summary>
        public void Print(string message, string errorCode)
        {
            string path = Path.Combine(Path.GetTempPath(), StringConstants.APPLICATION_NAME + ".log");
            string text = (message ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}",
                DateTime.Now, errorCode, text, Environment.NewLine);
            lock (lock_)
            {
                try
                {
                    File.AppendAllText(path, line);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
