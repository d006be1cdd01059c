/*
 * Static front end that forwards messages to the one registered engine. Until RegisterEngine is
 * called, info, warn and error messages are dropped.
 */
namespace Alsaren.IUS.Common.Log
{
    public class Logger
    {
        private static LogEngine _logEngine;

        public static bool Debug { get; set; }

        public static void RegisterEngine(LogEngine logEngine)
        {
            _logEngine = logEngine;
        }

        public static void WriteLineInfo(string msg)
        {
            _logEngine?.Write(LogLevel.Info, msg);
        }

        public static void WriteLineWarn(string msg)
        {
            _logEngine?.Write(LogLevel.Warn, msg);
        }

        public static void WriteLineError(string msg)
        {
            _logEngine?.Write(LogLevel.Error, msg);
        }

        /// <summary>
        /// The body is empty, so verbose messages are discarded whatever engine is registered.
        /// </summary>
        public static void WriteLineVerbose(string msg)
        {
        }

        public static void WriteLineDebug(string msg)
        {
        }
    }
}
