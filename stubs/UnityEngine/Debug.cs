// Stands in for UnityEngine.Debug and its logger: every message goes to standard output, one call a line.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            logEnabled = true;
            filterLogType = LogType.Log;
        }

        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }

        public bool IsLogTypeAllowed(LogType logType)
        {
            // With filterLogType at Exception every log type passes here, whereas Unity then lets
            // only exceptions through.
            return logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (IsLogTypeAllowed(logType))
                logHandler.LogFormat(logType, context, format, args);
        }

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
                logHandler.LogException(exception, context);
        }
    }

    internal class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            // Without arguments the format is printed as it stands, unlike Unity, which always
            // runs string.Format and so throws on a stray brace.
            string lMessage = args == null || args.Length == 0 ? format : string.Format(format, args);
            string lPrefix = logType == LogType.Log ? "" : logType == LogType.Warning ? "Warning: " : logType == LogType.Assert ? "Assert: " : "Error: ";
            Console.Out.WriteLine(lPrefix + lMessage);
        }

        public void LogException(Exception exception, Object context)
        {
            Console.Out.WriteLine("Exception: " + exception);
        }
    }

    public static class Debug
    {
        static readonly ILogger s_Logger = new Logger(new ConsoleLogHandler());

        public static ILogger unityLogger { get { return s_Logger; } }

        static string Text(object pMessage) { return pMessage == null ? "Null" : pMessage.ToString(); }

        static void Write(LogType pType, object pMessage, Object pContext)
        {
            s_Logger.LogFormat(pType, pContext, "{0}", Text(pMessage));
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { s_Logger.LogException(exception, context); }
        public static void LogFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Log, null, format, args); }

        /// <summary>
        /// The check always runs here, while Unity's Assert is Conditional on UNITY_ASSERTIONS and
        /// drops out of builds without that symbol.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
                Write(LogType.Assert, "Assertion failed", null);
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Write(LogType.Assert, message, null);
        }

        // Pauses the editor; there is no editor here.
        public static void Break() { }
    }
}
