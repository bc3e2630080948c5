/*
 * Hosts the window that checks and repairs the database. The constructor probes the Compact file
 * for BaseOwnerTable to choose between CESQL and MSSQL, then opens that connection once and keeps
 * it in SQLAccess for the window's lifetime. It then asks DbUpgradeCls whether the schema version
 * matches, and either shuts down or maximizes and runs VersionCheck. The repair button runs a
 * fixed, ordered list of steps that share the Actions and Errors lists and end in a text report
 * written to the log folder. Data, log, temp and fast-view paths all derive from NoahDataPath.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CommonUtil;
using Util = PRIVEVEX.Noah.CommonUtil.Util;
using SettingsCollection;
using log4net;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Net;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    public static class WPFControlThreadingExtensions
    {
        /// <summary>
        /// Executes given Action delegate thread safe.
        /// </summary>
        /// <param name="disp"></param>
        /// <param name="dotIt"></param>
        /// <param name="priority"></param>
        public static void InvokeIfRequired(this System.Windows.Threading.Dispatcher disp, Action dotIt, System.Windows.Threading.DispatcherPriority priority)
        {
            // CheckAccess is true on the dispatcher's own thread; from any other thread the action
            // is queued with BeginInvoke and this call returns without waiting for it.
            var needsInvoke = !disp.CheckAccess();
            if (needsInvoke)
            {
                disp.BeginInvoke(dotIt, priority);
            }
            else
            {
                dotIt();
            }
        }

    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// convenient for buildup message caption
        /// </summary>
        public string MsgBoxCaption = Util.ProductName;
        public string MsgBoxErrorCaption = Util.ProductName + " - Error";

        public static string Version;

        /// <summary>
        /// The common application data folder plus a versioned ClientData subfolder. Static
        /// initializers run in textual order, so this field must stay above LogDir, TempPath and
        /// the other paths built from it.
        /// </summary>
        public static string NoahDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), $@"Noah.5{Path.DirectorySeparatorChar}ClientData");
        /// <summary>
        /// Common Files - e.g. ..\Noah\DatabaseUpgrade\Noah.Database.Upgrade.Core.dll
        /// </summary>
        public static string NoahCommenPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"Noah Medical AG\Noah");
                      private static string LogDir = Path.Combine(NoahDataPath,@"Logs\NoahSystemDBMaintenance");
        /// <summary>
        /// Deleted recursively when the window closes.
        /// </summary>
        public static string TempPath = Path.Combine(NoahDataPath,@"Temp");
        public static string _fastViewsFolderPath = Path.Combine(NoahDataPath,@"FastViews");
        /// <summary>
        /// Suffix of fast-view file names; it is passed together with the folder to the action,
        /// action-group and location repairers.
        /// </summary>
        public static string _fastViewsFileExtension = @"_1X_Zoom_90DPI.jpg";
        public static string LogFilePath = Path.Combine(LogDir, @"NoahSystemDBMaintenance.log");

        /// <summary>
        /// Both lists are created fresh on each repair click and filled by the repair steps;
        /// Actions feeds the report and Errors the error message box.
        /// </summary>
        List<string> Actions = null;
        List<string> Errors = null;
        /// <summary>
        /// Read by DetectDatabaseType as the fallback source of the database type.
        /// </summary>
        private static string ServerSettingsPath = Path.Combine(NoahDataPath, @"Config\NoahSettings.config");
        /// <summary>
        /// True when the Compact file has BaseOwnerTable, false when the probe ran but found no
        /// such table, and null when the probe threw, for example because the file could not be
        /// opened.
        /// </summary>
        public bool? IsCESQL = null;

        private readonly string MutexName = $"Global\\NoahSystemDBMaintenance{Environment.UserName}";
        private ISQLAccess SQLAccess = null;

        public MainWindow()
        {
            // A fresh CESQL opens and closes its own connection inside TableExist, so this probe
            // leaves no connection open.
            try { IsCESQL = ( new CESQL() ).TableExist("BaseOwnerTable"); } catch (Exception ex) { }
            if( IsCESQL == true )
                new AppException( "IsCESQL = " + IsCESQL );
            else
                new AppException("IsCESQL = " + IsCESQL, null, "MSSQL_TRACE.log");

            // Any value other than true, including null from a failed probe, selects MSSQL.
            SQLAccess = ( IsCESQL == true ) ? (ISQLAccess)new CESQL() : new MSSQL();
            // A failed open is only recorded in an AppException; construction continues, and later
            // queries then return null or -1 or throw.
            try { SQLAccess.OpenConnection(); } catch (Exception ex) { new AppException(ex.Message); }

            InitializeComponent();
            DbUpgradeResult dbMigrationResult;

            // check whether the database version matches the expected one
            if (PRIVEVEX.Noah.NoahSystemDBMaintenance.DbUpgradeCls.IsDbVersionEqual(out dbMigrationResult) == false)
            {
                MessageBox.Show("The database version is not equal to the expected version." + Environment.NewLine + 
                                dbMigrationResult.ToString() + Environment.NewLine  +
                                "Please run the database upgrade first.", MsgBoxCaption);
                // Shutdown is requested from inside the constructor; maximizing and VersionCheck
                // are skipped in this branch.
                Application.Current.Shutdown();            
            }
            else
            {
                this.WindowState = WindowState.Maximized;
                VersionCheck();
            }
        }

        /// <summary>
        /// Scans only the top level of NoahDataPath. The first file whose name contains .sdf gives
        /// true; otherwise one containing .mdf gives false, so "x.sdf.bak" also counts as Compact.
        /// With neither, or with no folder, the Type setting decides: cesql or cesqlclient, in any
        /// letter case, gives true and every other value false. The result is never null, but a
        /// failing settings read propagates.
        /// </summary>
        private bool? DetectDatabaseType()
        {
            bool? b = null;

            FileInfo[] files = null;
            DirectoryInfo di = null;
            if( Directory.Exists(MainWindow.NoahDataPath) )
            {
                di = new DirectoryInfo(MainWindow.NoahDataPath);
                files = di.GetFiles();
                foreach (FileInfo fi in files)
                {
                    if (fi.Name.Contains(".sdf"))
                    {
                        b = true;
                        new AppException("detected CESQL");
                        break;
                    }
                }
                if (b == null)
                {
                    files = di.GetFiles();
                    foreach (FileInfo fi in files)
                    {
                        if (fi.Name.Contains(".mdf"))
                        {
                            b = false;
                            new AppException("detected MSSQL");
                            break;
                        }
                    }
                }
            }

            if( b == null )
            {
                NameValueCollection section = CoreSettingsAPI.GetNameValueCollectionSection("Noah.Database.Core", ServerSettingsPath);
                string sType = CoreSettingsAPI.GetValue(section, "Type", "", false);
                b = (sType.ToLower()=="cesql" || sType.ToLower()=="cesqlclient") ? true : false;
                new AppException("detected " + sType);
            }

            return b;
        }
        #region other Maintenance

        /// <summary>
        /// checks the version code of the version table for a beta version
        /// </summary>
        private void VersionCheck()
        {
            string[] sVersions = null;
            try
            {
                try
                {
                    // Code holds comma-separated parts. A null from GetValue makes Split throw,
                    // which is caught and leaves sVersions null.
                    sVersions = this.SQLAccess.GetValue("Code", "BaseVersionTable").Split(new char[] { ',' });
                }
                catch (Exception ex) { }
            }
            catch (Exception ex) { }

            if (sVersions == null)
            {
                MessageBox.Show( "Could not retrieve the expected database versions.", MsgBoxErrorCaption );
                return;
            }
            

            // Needs at least three parts, and seven on the beta path, or indexing throws
            // IndexOutOfRangeException. Example: Code "5,9,9,..." gives version 5.9.9 and counts
            // as beta because parts 1 and 2 are both 9.
            string sVersion = string.Join(".", sVersions[0], sVersions[1], sVersions[2]);
            if (sVersions[1] == "9" && sVersions[2] == "9")
            {
                MessageBox.Show( string.Format("{0} is a beta version.", sVersion), MsgBoxCaption );
                // Part 6 is compared with the literal text True as it appears in Code.
                if (sVersions[6] != "True")
                {
                    if (MessageBox.Show( "The version table is not marked as beta. Do you want to change it?", MsgBoxCaption, MessageBoxButton.YesNo ) == MessageBoxResult.Yes)
                        try
                        {
                            // Joining the split parts with commas again reproduces the original
                            // Code exactly, so the WHERE matches the row read above. Doubling
                            // single quotes keeps the value a valid SQL string literal. CESQL
                            // reports a failure as -1 and MSSQL throws, which the empty catch
                            // absorbs.
                            this.SQLAccess.ExecuteNonQuery("UPDATE BaseVersionTable SET IsBeta=1 WHERE Code='" + String.Join(",", sVersions).Replace("'", "''") + "'");
                        }
                        catch (Exception ex) { }

                }
            }
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Errors, including a folder that does not exist, are ignored, so closing the window
            // goes on.
            try{ Directory.Delete(MainWindow.TempPath, true); }catch( Exception ex){}
        }

        #endregion

        #region Rapport
        /// <summary>
        /// Lists the environment and the actions, mostly a debug aid
        /// </summary>
        /// <param name="ls"></param>
        /// <returns></returns>
        public string MakeRapport(List<string> ls)
        {
            // Report order: data path, local time as dd.MM.yyyy HH:mm:ss, host, machine and user
            // names, the actions one per line, then the network interfaces.
            string s = NoahDataPath;

            s += "\r\n" + AddZero(DateTime.Now.Day) +
                "." + AddZero(DateTime.Now.Month) +
                "." + AddZero(DateTime.Now.Year) + 
                " " + AddZero(DateTime.Now.Hour) +
                ":" + AddZero(DateTime.Now.Minute) +
                ":" + AddZero(DateTime.Now.Second);

            s += "\r\nHost Name: " + System.Net.Dns.GetHostName();
            s += "\r\nComputer Name: " + Environment.MachineName;
            s += "\r\nUser Name: " + Environment.UserName;

            // This setting, which defaults to 10, goes only into the AppException and not into the
            // report text.
            string NumberDisplayActionGroups = "NumberDisplayActionGroups: " + CoreSettingsAPI.GetValue(UserSettings.Section, "NumberDisplayActionGroups", "10", false);
            new AppException(NumberDisplayActionGroups);

            if (ls != null )
            {
                s += "\r\n\r\nActions:";
                int i = 0;
                while (i < ls.Count)
                {
                    s += "\r\n" + ls[i];
                    i++;
                }
            }
            
            // Every interface adds its type line, even when down or loopback; only the MAC and
            // unicast address lines are limited to interfaces that are up and not loopback.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                s += Environment.NewLine + Environment.NewLine + "NetworkInterface type:" + nic.NetworkInterfaceType;
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        new AppException("Physical Address: " + nic.GetPhysicalAddress().ToString());

                        s += Environment.NewLine + "Physical Address: " + nic.GetPhysicalAddress().ToString() + Environment.NewLine;

                        foreach (var ip in nic.GetIPProperties().UnicastAddresses)
                        {
                            var item = ip.Address;
                            // If IPv4 is enabled...
                            if (item.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                s += "IP v4 address: " + item.ToString() + Environment.NewLine;

                            // If IPv6 is enabled...
                            else if (item.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                                s += "IP v6 address: " + item.ToString() + Environment.NewLine;

                        }
                    }
                }
            }

            WriteRapportFile(s);
            return s;
        }

        /// <summary>
        /// Pads to two digits: 7 gives 07 and 12 stays 12; the four-digit year passes unchanged.
        /// </summary>
        private string AddZero(int i)
        {
            if (i < 10)
                return "0" + i;

            return "" + i;
        }

        public void WriteRapportFile(string s )
        {
            // Directory creation sits outside the try, so a failure here throws to the caller
            // instead of showing a message box.
            if (System.IO.Directory.Exists(MainWindow.LogDir) == false)
                Directory.CreateDirectory(MainWindow.LogDir);

            string sFile = Path.Combine(MainWindow.LogDir, "RapportFile.txt");
            try
            {
                // Overwrites any earlier report; Process.Start then opens the text file with its
                // associated program.
                File.WriteAllText(sFile, s);
                Process.Start(sFile);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// This is displayed in a MessageDialog
        /// all errors of all categories are reported
        /// </summary>
        /// <param name="ls"></param>
        /// <returns></returns>
        public string MakeErrorRapport(List<string> ls)
        {
            // An empty string for a null or empty list lets the last repair step skip the error
            // message box.
            string s = "";
            if (ls != null && ls.Count > 0)
            {
                s = "Error list" + ":";
                foreach (string str in ls)
                {
                    s += "\r\n" + str;
                }
            }
            return s;
        }
        #endregion

        #region GUI - buttons only

        /// <summary>
        /// calls all individual Repair functionality 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RepairButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Fresh lists per click, so the report covers only this run.
            Actions = new List<string>();

            Errors = new List<string>();

            int iProgress = 0;
            int iAction = 0;

            // Steps run in array order on the calling UI thread, and Dispatcher.Invoke from that
            // thread runs the progress update at once. An exception from any step leaves the
            // handler and skips all later steps, including the report.
            Action[] aa = new Action[] 
            { 
                delegate() {
                    iProgress = 10;                    
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));

                    // Hands the open connection to CoreSettingsAPI before DbUpgradeCls.WR_Start
                    // runs.
                    CoreSettingsAPI.SQLAcess = this.SQLAccess;

                    new AppException("DbUpgradeCls - start", null, "DbUpgradeCls.log");
                    PRIVEVEX.Noah.NoahSystemDBMaintenance.DbUpgradeCls.WR_Start();
                    new AppException("DbUpgradeCls - end");
                }, 
                delegate()
                {
                    iProgress = 20;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));
                },
                delegate()
                {
                    iProgress = 30;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));

                    Repairers.Action.RepairActions_Actiongroup_And_Files(this.SQLAccess, Actions, Errors, _fastViewsFolderPath, _fastViewsFileExtension);
                },
                delegate()
                {
                    iProgress = 40;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));

                    Repairers.Action.RepairActionGroups_And_Files(this.SQLAccess, Actions, Errors, _fastViewsFolderPath, _fastViewsFileExtension);
                },
                delegate()
                {
                    iProgress = 50;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));

                    Repairers.ColorTable.RepairColorTableConsistency(this.SQLAccess, Actions, Errors);
                },
                delegate()
                {
                    iProgress = 60;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));

                    Repairers.GenerateApi.RepairGenerateTableConsistency(this.SQLAccess, Errors);
                },
                delegate()
                {
                    iProgress = 70;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));

                    // Actions and Errors are passed by ref, so a repairer may replace the lists;
                    // later steps read the fields and therefore see any replacement.
                    new Repairers.PatientRepairer(this.SQLAccess).Repair(ref Actions, ref Errors);
                },
                delegate()
                {
                    iProgress = 80;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));

                    Repairers.Location.RepairLocationExtenssionRepair(this.SQLAccess, Actions, Errors, _fastViewsFolderPath, _fastViewsFileExtension);
                },
                delegate()
                {
                    iProgress = 90;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));
                    
                    new Repairers.UserRepairer(this.SQLAccess).Repair(ref Actions, ref Errors);
                },
                delegate()
                {
                    iProgress = 95;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));
                },
                delegate()
                {
                    iProgress = 100;
                    ProgressBar.Dispatcher.Invoke((Action)(() => ProgressBar.Value = iProgress));
                    // Disabled after one run, so repairs cannot be started twice from the same
                    // window.
                    RepairButton.IsEnabled = false;
                    TextBox.Text = "Finished, see log file for more details.";
                    // The report replaces the Finished text set just above; MakeRapport also
                    // writes it to RapportFile.txt and opens that file.
                    string s = MakeRapport(Actions);
                    TextBox.Text = s;
                    string sErrors = MakeErrorRapport(Errors);
                    
                    if (String.IsNullOrEmpty(sErrors) == false)
                    {
                        MessageBox.Show(sErrors, MsgBoxErrorCaption);
                    }

                },
            };

            TextBox.Text = "In progress...";
            while (iAction < aa.Length)
            {
                aa[iAction]();
                iAction++;
            }
        }

        /// <summary>
        /// opens the log file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A failure to create the folder is ignored here and caught by the Exists check below,
            // which then shows a message.
            if (Directory.Exists(LogDir) == false)
            {                
                try { Directory.CreateDirectory(LogDir); } catch (Exception ex) { }
            }

            if (Directory.Exists(LogDir))
            {
                // Same file as LogFilePath.
                string sLogFile = Path.Combine(LogDir, "NoahSystemDBMaintenance.log");
                if (File.Exists(sLogFile))
                {
                    try { Process.Start(sLogFile); } catch (Exception ex) { }
                }
                else
                {
                    // When no log file exists yet, the entries in AppException's List are written
                    // to it first, and then the file is opened.
                    foreach (string s in new AppException(null).List)
                    {
                        File.AppendAllText(sLogFile, s + Environment.NewLine);
                    }
                    try { Process.Start(sLogFile); } catch (Exception ex) { }
                }
            }
            else
                MessageBox.Show( "The log directory could not be accessed." );
        }
        /// <summary>
        /// TESTING  query
        /// </summary>
        /// <param name="w"></param>
        private static void Test( MainWindow w )
        {
        }

        private void CloseButtom_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

    }
}
