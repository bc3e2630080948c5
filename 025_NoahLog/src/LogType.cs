using System;

namespace NoahLog
{
    /// <summary>
    /// Log type.
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Exception is 1 here but 2 in NoahLogEntryType, so do not cast between them.
        /// </summary>
        Trace,
        Exception,
        MethodInfo
    }
}
