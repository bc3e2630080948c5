using System;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace NoahDownLoader
{
    /// <summary>
    /// The entry point picks its mode from the switches: Install, Uninstall, C (console window) or
    /// none (run as a service).
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The Main method installs, uninstalls or runs the service
        /// according to the command line argument passed.
        /// </summary>
        static void Main(string[] Args)
        {
            Arguments CommandLine = new Arguments(Args);
            // Install/Uninstall sample
            // Just did this so that only one executable is enough for the whole service
            if (CommandLine["I"] != null)
            {
                System.Windows.Forms.MessageBox.Show("I", "NoahDownLoader");
            }
            if (CommandLine["Install"] != null)
            {
                if (log4net.l.log.IsDebugEnabled)
                {
                    log4net.l.log.DebugFormat("SelfInstaller.InstallMe()");
                }
                SelfInstaller.InstallMe();
            }

            if (CommandLine["Uninstall"] != null)
            {
                if (log4net.l.log.IsDebugEnabled)
                {
                    log4net.l.log.DebugFormat("SelfInstaller.UninstallMe()");
                }
                SelfInstaller.UninstallMe();
            }
            // Desktop test mode: the service runs in-process while the form is open and is closed
            // when the form exits.
            if (CommandLine["C"] != null)
            {
                NoahDownLoadService downloadsevice = new NoahDownLoadService();
                downloadsevice.Open();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new ServiceForm());
                downloadsevice.Close();
            }
            // Runs as service
            if (CommandLine.Count == 0)
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] { new NoahDownLoadService() };
                ServiceBase.Run(ServicesToRun);
            }
        }
        #region Arguments class
        /// <summary>
        /// Class to store and retrieve the command line arguments
        /// </summary>
        public class Arguments
        {
            // Stores the parameters
            private System.Collections.Specialized.StringDictionary Parameters;

            #region Constructor
            /// <summary>
            /// Takes the parameters passed in from the command line
            /// and stores them in the parameters
            /// </summary>
            /// <param name="Args"></param>
            public Arguments(string[] Args)
            {
                Parameters = new System.Collections.Specialized.StringDictionary();
                // Splits on a leading "-", "--" or "/" and on the first "=" or ":". A split limit
                // of 3 keeps any later separators inside the value.
                Regex Spliter = new Regex(@"^-{1,2}|^/|=|:",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

                // Strips one optional quote at each end of a value, whether single or double.
                Regex Remover = new Regex(@"^['""]?(.*?)['""]?$",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

                string Parameter = null;
                string[] Parts;

                // Valid parameters forms:
                // {-,/,--}param{ ,=,:}((",')value(",'))
                // Examples: -param1 value1 --param2 /param3:"Test-:-work" /param4=happy -param5 '--=nice=--'
                foreach (string Txt in Args)
                {
                    // Look for new parameters (-,/ or --) and a
                    // possible enclosed value (=,:)
                    Parts = Spliter.Split(Txt, 3);

                    // One part is a bare value, two parts a switch alone, three parts a switch
                    // with an inline value.
                    switch (Parts.Length)
                    {
                        // Found a value (for the last parameter 
                        // found (space separator))
                        case 1:
                            if (Parameter != null)
                            {
                                // If a switch repeats, the first value wins and later ones are
                                // dropped.
                                if (!Parameters.ContainsKey(Parameter))
                                {
                                    Parts[0] =
                                        Remover.Replace(Parts[0], "$1");

                                    Parameters.Add(Parameter, Parts[0]);
                                }
                            }
                            Parameter = null;
                            break;

                        // Found just a parameter
                        case 2:
                            // The last parameter is still waiting. 
                            // With no value, set it to true.
                            if (Parameter != null)
                            {
                                if (!Parameters.ContainsKey(Parameter))
                                    Parameters.Add(Parameter, "true");
                            }
                            Parameter = Parts[1];
                            break;

                        // Parameter with enclosed value
                        case 3:
                            // The last parameter is still waiting. 
                            // With no value, set it to true.
                            if (Parameter != null)
                            {
                                if (!Parameters.ContainsKey(Parameter))
                                    Parameters.Add(Parameter, "true");
                            }

                            Parameter = Parts[1];

                            // Remove possible enclosing characters (",')
                            if (!Parameters.ContainsKey(Parameter))
                            {
                                Parts[2] = Remover.Replace(Parts[2], "$1");
                                Parameters.Add(Parameter, Parts[2]);
                            }

                            Parameter = null;
                            break;
                    }
                }
                // In case a parameter is still waiting
                if (Parameter != null)
                {
                    if (!Parameters.ContainsKey(Parameter))
                        Parameters.Add(Parameter, "true");
                }
            }
            #endregion

            #region Indexer
            /// <summary>
            /// Value of a switch, or null when it was not given.
            /// </summary>
            public string this[string Param]
            {
                get
                {
                    return (Parameters[Param]);
                }
            }
            #endregion

            #region Count
            /// <summary>
            /// Number of switches given; with none Main runs the service.
            /// </summary>
            public int Count { get { return Parameters.Count; } }
            #endregion
        }
        #endregion Arguments class

        #region SelfInstaller class
        public static class SelfInstaller
        {
            /// <summary>
            /// Path of the running executable, kept for self-install calls.
            /// </summary>
            private static readonly string _exePath =
                System.Reflection.Assembly.GetExecutingAssembly().Location;

            /// <summary>
            /// Runs the assembly's installers as installutil would; false when they fail.
            /// </summary>
            public static bool InstallMe()
            {
                try
                {
                    System.Configuration.Install.ManagedInstallerClass.InstallHelper(new string[] { _exePath });
                }
                catch (Exception ex)
                {
                    log4net.l.log.Error("InstallMe failed", ex);
                    return false;
                }
                return true;
            }
            public static bool UninstallMe()
            {
                try
                {
                    System.Configuration.Install.ManagedInstallerClass.InstallHelper(new string[] { "/u", _exePath });
                }
                catch (Exception ex)
                {
                    log4net.l.log.Error("UninstallMe failed", ex);
                    return false;
                }
                return true;
            }
        }
        #endregion SelfInstaller class
    }
}
