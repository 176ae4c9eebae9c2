using System;
using System.IO;
using System.Threading;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Process-wide log. Writes timestamped lines to the file that <see cref="NewFileLog"/> opened;
    /// before that it writes nowhere.
    /// </summary>
    public static class Log
    {
        private static readonly object _lock = new object();
        private static string _filePath;

        /// <summary>
        /// True when account names and other private details must stay out of the log.
        /// </summary>
        public static bool IsSecured { get; set; }

        /// <summary>
        /// Starts a new log file at <paramref name="path"/>; later lines are appended to it.
        /// </summary>
        public static void NewFileLog(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            lock (_lock)
            {
                File.WriteAllText(path, string.Empty);
                _filePath = path;
            }
        }

        public static void Message(string format, params object[] args)
        {
            Write("Info", 0, format.FormatSafeObjects(args));
        }

        public static void Message(LogLevels level, string format, params object[] args)
        {
            Write("Info", 0, format.FormatSafeObjects(args));
        }

        public static void SecureMessage(string format, params object[] args)
        {
            if (!IsSecured)
                Write("Info", 0, format.FormatSafeObjects(args));
        }

        public static void TabMessage(int tabs, string format, params object[] args)
        {
            Write("Info", tabs, format.FormatSafeObjects(args));
        }

        public static void Trace(string format, params object[] args)
        {
            Write("Trace", 0, format.FormatSafeObjects(args));
        }

        public static void Warning(string format, params object[] args)
        {
            Write("Warning", 0, format.FormatSafeObjects(args));
        }

        public static void Error(string format, params object[] args)
        {
            Write("Error", 0, format.FormatSafeObjects(args));
        }

        public static void Exception(Exception ex)
        {
            Write("Error", 0, ex.ToString());
        }

        public static void Exception(Exception ex, string format, params object[] args)
        {
            Write("Error", 0, format.FormatSafeObjects(args) + Environment.NewLine + ex);
        }

        public static void Exception(LogLevels level, Exception ex, string format, params object[] args)
        {
            Exception(ex, format, args);
        }

        /// <summary>
        /// string.Format that never throws: without arguments, or on a bad format, the text is kept as it is.
        /// </summary>
        public static string FormatSafeObjects(this string format, params object[] args)
        {
            if (format == null || args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }

        private static void Write(string kind, int tabs, string text)
        {
            lock (_lock)
            {
                if (_filePath == null)
                    return;
                File.AppendAllText(_filePath, string.Format("[{0:dd.MM.yyyy HH:mm:ss.fff}] <{1:D2}> {2,-7} {3}{4}{5}",
                    DateTime.Now, Thread.CurrentThread.ManagedThreadId, kind, new string(' ', tabs * 4), text, Environment.NewLine));
            }
        }
    }
}
