using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// The workstation's log: one line per call, with time, level and thread, appended to the file
    /// the app setting "logFileName" names (defaultlog.txt when unset). The file is opened on the
    /// first write. A message with no args is written as is; with args it is a format string.
    /// </summary>
    public static class Logger
    {
        private static readonly object Locker = new object();
        private static StreamWriter _writer;

        /// <summary>
        /// Full path of the file being written; null until the first line is written.
        /// </summary>
        public static string FileName { get; private set; }

        public static void WriteLineError(string format, params object[] args)
        {
            Write("Error", format, args);
        }

        public static void WriteLineErrorIf(bool condition, string format, params object[] args)
        {
            if (condition)
            {
                Write("Error", format, args);
            }
        }

        public static void WriteLineWarning(string format, params object[] args)
        {
            Write("Warning", format, args);
        }

        public static void WriteLineInfo(string format, params object[] args)
        {
            Write("Info", format, args);
        }

        public static void WriteLineInfoIf(bool condition, string format, params object[] args)
        {
            if (condition)
            {
                Write("Info", format, args);
            }
        }

        public static void WriteLineVerbose(string format, params object[] args)
        {
            Write("Verbose", format, args);
        }

        /// <summary>
        /// Written whatever the level, for traces that were asked for.
        /// </summary>
        public static void ForceWriteLine(string format, params object[] args)
        {
            Write("Force", format, args);
        }

        public static void ForceWriteLineIf(bool condition, string format, params object[] args)
        {
            if (condition)
            {
                Write("Force", format, args);
            }
        }

        public static void Flush()
        {
            lock (Locker)
            {
                _writer?.Flush();
            }
        }

        private static void Write(string level, string format, object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, level, message);
            lock (Locker)
            {
                try
                {
                    if (_writer == null)
                    {
                        FileName = Path.GetFullPath(ServiceManager.AppSettings("logFileName", "defaultlog.txt"));
                        Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                        _writer = new StreamWriter(new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
                    }
                    _writer.WriteLine(line);
                }
                catch (IOException)
                {
                    // A log that cannot be written must not stop the caller.
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (ObjectDisposedException)
                {
                    // The file was closed under the writer, as at process exit.
                }
            }
        }
    }
}
