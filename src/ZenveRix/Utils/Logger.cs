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

        public void Print(string message, string errorCode)
        {
            string path = Path.Combine(Path.GetTempPath(), StringConstants.APPLICATION_NAME + ".log");
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}",
                DateTime.Now, errorCode, message, Environment.NewLine);
            lock (lock_)
            {
                File.AppendAllText(path, line);
            }
        }
    }
}
