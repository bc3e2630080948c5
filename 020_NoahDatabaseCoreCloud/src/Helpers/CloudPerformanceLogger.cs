/*
 * Configures a log4net logger named "CloudPerfLogger" for cloud performance messages, once, in the
 * static constructor. Enabled reports whether a configuration file was found.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Reflection;

namespace NoahDatabaseCoreCloud.Helpers
{
    static class CloudPerformanceLogger
    {
        static bool enabled = false;

        static CloudPerformanceLogger()
        {
            // The file name is the assembly path plus ".log4net.config". For an assembly at
            // C:\app\X.dll the name is "X.dll.log4net.config". The CommonApplicationData folder is
            // searched first, and the assembly's own folder is searched second.
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            string log4netConfigPath = assemblyLocation + ".log4net.config";
            FileInfo log4netConfig = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.GetFileName(log4netConfigPath)));
            if (!log4netConfig.Exists)
            {
                log4netConfig = new FileInfo(log4netConfigPath);
            }
            if (log4netConfig.Exists)
            {
                // ConfigureAndWatch also reloads the settings when the file changes on disk.
                XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), log4netConfig);
                enabled = true;
            }
            // The logger is fetched even when no file exists, so Log is never null after type
            // initialization. Check Enabled before doing costly formatting.
            Log = LogManager.GetLogger("CloudPerfLogger");
            if (enabled) Log.InfoFormat("CloudPerformanceLogger Active");

        }

        public static log4net.ILog Log;

        public static bool Enabled
        {
            get { return enabled; }
        }
    }
}
