using System;
using System.Collections.Generic;
using System.IO;
using log4net;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    /// <summary>
    /// Thrown like any exception and also used as the program's logger: every message is kept in
    /// List and handed to log4net; a message given a file name is also appended to that file in
    /// LogDir. A null message only gives access to List.
    /// </summary>
    public class AppException : Exception
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AppException));
        private static readonly List<string> list = new List<string>();

        /// <summary>
        /// The program's log folder, as MainWindow's LogDir.
        /// </summary>
        public static string LogDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Noah.5", "ClientData", "Logs", "NoahSystemDBMaintenance");

        public List<string> List
        {
            get { lock (list) return new List<string>(list); }
        }

        public AppException(string message) : this(message, null, null)
        {
        }

        public AppException(string message, Exception innerException, string logFile) : base(message, innerException)
        {
            if (message == null)
                return;

            string s = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " " + message;
            lock (list)
                list.Add(s);
            log.Info(message);

            if (logFile != null)
            {
                try
                {
                    Directory.CreateDirectory(LogDir);
                    File.AppendAllText(Path.Combine(LogDir, logFile), s + Environment.NewLine);
                }
                catch (Exception ex) { log.Error(ex.Message); }
            }
        }
    }
}
