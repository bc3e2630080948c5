using System;
using System.IO;

namespace PRIVEVEX.Noah.NoahLogUtil
{
    static class NOAHLogUtil
    {
        /// <summary>
        /// The log folder the console sets as "LogFileDirectory", ending with a separator because
        /// the debug level dialog appends file names to it; "NoDirectorySelected" when the console
        /// set none.
        /// </summary>
        public static string LOG_FILE_DIR
        {
            get
            {
                object logFileDirectory = AppDomain.CurrentDomain.GetData("LogFileDirectory");
                if (logFileDirectory == null)
                    return "NoDirectorySelected";
                return logFileDirectory.ToString().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            }
        }
    }
}
