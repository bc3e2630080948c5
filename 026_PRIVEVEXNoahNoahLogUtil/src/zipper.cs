/*
 * Sets up logging and saves gathered logs. The static constructor finds the log config file,
 * starts log4net watching it, records its path as LogConfigFile in the AppDomain data and reloads
 * the application configuration. zipAndSave then calls gatherAndZip and copies the resulting zip
 * to the desktop.
 */
using System;
using System.IO;
using System.Reflection;
using System.Configuration;
using log4net;
using log4net.Config;
namespace PRIVEVEX.Noah.NoahLogUtil
{
    class zipper
    {
        private static readonly ILog log;

        static zipper()
        {
            try
            {
                // The config name is the assembly's file name plus .xml. The copy under
                // CommonApplicationData\NoahLogUtil is preferred, and the one beside the assembly
                // is used only when that copy is missing.
                string configFile = Assembly.GetExecutingAssembly().Location + ".xml";
                FileInfo configInfo = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("NoahLogUtil{0}{1}", Path.DirectorySeparatorChar, Path.GetFileName(configFile))));
                if (!configInfo.Exists)
                {
                    configInfo = new FileInfo(configFile);
                }
                if (configInfo.Exists)
                {
                    // ConfigureAndWatch reapplies the config whenever the file changes.
                    XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), configInfo);
                    AppDomain.CurrentDomain.SetData("LogConfigFile", configInfo.FullName);

                    FieldInfo[] clientConfigFields = null;
                    Type clientConfigPathsType = typeof(ConfigurationManager).GetNestedType("ClientConfigPaths", BindingFlags.NonPublic);
                    if (clientConfigPathsType != null)
                    {
                        clientConfigFields = clientConfigPathsType.GetFields();
                    }
                    FieldInfo currentField = typeof(ConfigurationManager).GetField("s_current", BindingFlags.Static | BindingFlags.NonPublic);
                    FieldInfo initField = typeof(ConfigurationManager).GetField("s_init", BindingFlags.Static | BindingFlags.NonPublic);
                    // The non-public ConfigurationManager fields are changed only when all three
                    // reflection lookups succeed.
                    if ((currentField != null) && (initField != null) && (clientConfigFields != null))
                    {
                        currentField.SetValue(null, clientConfigFields[1].GetValue(null));
                        initField.SetValue(null, null);
                    }
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    ConfigurationManager.GetSection("applicationSettings");
                }
                // Assigned even when no config file exists. log stays null only if something above
                // throws, since the catch swallows the exception.
                log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            }
            catch (Exception)
            {
            }
        }

        public void zipAndSend()
        {
        }
        /// <summary>
        /// Gathers the logs into NOAHLOG.zip and saves a copy of it on the user's desktop.
        /// </summary>
        public void zipAndSave()
        {
            string zipFile = new gatherAndZip().GatherAndZip();
            // GatherAndZip returns an empty string when zipping failed.
            if (string.IsNullOrEmpty(zipFile))
            {
                if (log != null) log.Error("The logs could not be zipped");
                return;
            }
            string savedFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Path.GetFileName(zipFile));
            // An existing desktop copy is overwritten.
            File.Copy(zipFile, savedFile, true);
            if (log != null) log.Info("Logs saved to " + savedFile);
        }
    }
}
