using System;

namespace NoahLog
{
    /// <summary>
    /// NoahLog entry type.
    /// </summary>
    public enum NoahLogEntryType
    {
        /// <summary>
        /// Values are numbered by position from zero, so reordering or inserting changes what both
        /// ends read.
        /// </summary>
        Info,
        MethodTrace,
        Exception,     
    }
}
