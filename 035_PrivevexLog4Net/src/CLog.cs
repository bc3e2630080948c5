using System;
using log4net;

namespace Privevex.Log4Net
{
    /// <summary>
    /// Static log4net helpers of the programs: one logger, and a plain text form of exceptions.
    /// </summary>
    public static class CLog
    {
        private static readonly ILog log = LogManager.GetLogger("Privevex");

        public static void LogError(string message)
        {
            log.Error(message);
        }

        public static void LogWarning(string message)
        {
            log.Warn(message);
        }

        /// <summary>
        /// Traces an exception that the caller has handled.
        /// </summary>
        public static void LogExTrace(Exception ex)
        {
            if (log.IsDebugEnabled)
                log.Debug(FormatException(ex));
        }

        /// <summary>
        /// The exception's type and message, with those of its inner exceptions, and the stack.
        /// </summary>
        public static string FormatException(Exception ex)
        {
            if (ex == null)
                return string.Empty;
            string text = ex.GetType().FullName + ": " + ex.Message;
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                text += " ---> " + inner.GetType().FullName + ": " + inner.Message;
            return text + Environment.NewLine + ex.StackTrace;
        }
    }
}
