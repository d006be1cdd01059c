/*
 * Writes timestamped, level-tagged lines to a log file under CommonParameters.DataFolder/Logs,
 * with a lock so callers take turns. The first Write, and the first Write after the calendar day
 * changes, opens a file named from the current time, so files roll over daily. Each line is
 * flushed at once, and the writer is released by Dispose or else by the finalizer.
 */
using System;
using System.IO;
using System.Text;

namespace Alsaren.IUS.Common.Log
{
    public class DefaultLogEngine : LogEngine
    {
        private const string InfoTag = "I ; ";
        private const string DebguTag = "D ; ";
        private const string WarnTag = "W ; ";
        private const string ErrorTag = "E ; ";
        private const string VerboseTag = "V ; ";

        private readonly object _mutex = new object();

        private StreamWriter _logWriter;
        /// <summary>
        /// Day the current file was opened for. It starts as default(DateTime), so the first Write
        /// always opens a file.
        /// </summary>
        private DateTime _date;

        private bool _disposed;

        ~DefaultLogEngine()
        {
            DoDispose();
        }

        private void DoDispose()
        {
            if (!_disposed)
            {
                _logWriter?.Dispose();
                _disposed = true;
            }
        }

        private void InitializeLogger()
        {
            string logFolder = Path.Combine(CommonParameters.DataFolder, "Logs");

            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }

            var now = DateTime.Now;
            // Millisecond precision gives names such as Log_<yyyyMMddHHmmss>_042.log. If that name
            // already exists, the file is reopened and appended to.
            string dateTag = string.Format("{0:yyyyMMddHHmmss}_{1:d3}", now, now.Millisecond);

            string fileName = string.Format("Log_{0}.log", dateTag);
            string filePath = Path.Combine(logFolder, fileName);

            if (!File.Exists(filePath))
            {
                _logWriter?.Dispose();
                // FileShare.ReadWrite lets other processes read the log while it is open.
                var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite,
                    FileShare.ReadWrite);
                _logWriter = new StreamWriter(fileStream);
            }
            else
            {
                _logWriter?.Dispose();
                var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite,
                    FileShare.ReadWrite);
                // Moving to the end makes the writer append instead of overwriting existing lines.
                fileStream.Position = fileStream.Length;
                _logWriter = new StreamWriter(fileStream);
            }
        }

        public override void Write(LogLevel level, string msg)
        {
            lock (_mutex)
            {
                // InitializeLogger runs outside the try below, so its exceptions reach the caller.
                // _date is set only after it succeeds, so a failed open is tried again on the next
                // Write.
                if (DateTime.Today != _date)
                {
                    InitializeLogger();
                    _date = DateTime.Today;
                }

                try
                {
                    DateTime now = DateTime.Now;
                    StringBuilder sbLogMessage = new StringBuilder();
                    // Produces lines like [<yyyyMMddHHmmss>,007]-E ; message. A level that matches
                    // none of the branches gets no tag.
                    sbLogMessage.Append(string.Format("[{0:yyyyMMddHHmmss},{1:d3}]-", now,
                        now.Millisecond));

                    string content = msg;

                    if (level == LogLevel.Error)
                    {
                        sbLogMessage.Append(ErrorTag);
                    }
                    else if (level == LogLevel.Warn)
                    {
                        sbLogMessage.Append(WarnTag);
                    }
                    else if (level == LogLevel.Info)
                    {
                        sbLogMessage.Append(InfoTag);
                    }
                    else if (level == LogLevel.Verbose)
                    {
                        sbLogMessage.Append(VerboseTag);
                    }
                    else if (level == LogLevel.Debug)
                    {
                        sbLogMessage.Append(DebguTag);
                    }

                    sbLogMessage.Append(content);

                    // Flushing after each line means entries reach the file at once. Any exception
                    // from formatting or writing is swallowed.
                    _logWriter.WriteLine(sbLogMessage.ToString());
                    _logWriter.Flush();
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch (Exception)
                {
                }
            }
        }

        public override void Dispose()
        {
            DoDispose();
            GC.SuppressFinalize(this);
        }
    }
}
