/*
 * Implements the plugin's UserControl: fixed values answer the IPlugin queries, and buttons open
 * folders in Explorer or a new log viewer window. The constructor sets up a log4net logger first,
 * builds the XAML, then enables button2 when the client file log can be read. NOAHConsoleObject is
 * stored for GetServerName to read the server name from, and tray menu items handed to AddTrayMenu
 * collect in a private context menu. DebugLevelObject is the row model for the debug-level editor,
 * one per logger config file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BusinessSystemExternalControlsLibrary;
using NOAHConsoleLib.Common;
using System.IO;
using System.Diagnostics;

using log4net;
namespace PRIVEVEX.Noah.NoahLogUtil
{
    public partial class MainWindow : UserControl, IPlugin
    {
        private INOAHConsoleObject _NOAHConsoleObject = null;

        private System.Windows.Forms.ContextMenu _pluginMenu = new System.Windows.Forms.ContextMenu();

        private String ClientPathLogFile ="";
        private String ServerPathLogFile = "";
        private ILog _log;

        public MainWindow()
        {
            InitLogging();
            
            InitializeComponent();
            String langCode = System.Threading.Thread.CurrentThread.CurrentCulture.ToString();

            // LogFileDirectory must already be stored in the AppDomain data; if it is missing,
            // GetData returns null and ToString throws, failing construction. The file name is
            // joined with a literal backslash.
            ClientPathLogFile = System.AppDomain.CurrentDomain.GetData("LogFileDirectory").ToString() + "\\ClientFiles.log";
            if (File.Exists(ClientPathLogFile))
            {
                // The file is read to its end only to prove it can be opened and read; any failure
                // is swallowed, and button2 keeps the state the XAML gave it.
                try
                {
                    var fileReader = new StreamReader(ClientPathLogFile);
                    fileReader.ReadToEnd();
                    button2.IsEnabled = true;

                    fileReader.Close();
                }
                catch (Exception e)
                {
                }
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }

        private string GetServerName()
        {
            // Throws if NOAHConsoleObject has not been assigned, since its setter is the only
            // place the object is stored.
            return NOAHConsoleObject.ConnectionInfo.ServerName;
        }
        private void InitLogging()
        {
            _log = LogManager.GetLogger(typeof(MainWindow));
        }
        private void GetRemoteServerLogFile()
        {

        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {

            Process.Start("explorer.exe", @"C:\ProgramData\Tordeto\PRIVEVEX.NOAH3.NOAHStandardContextMenuService");
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("explorer.exe", @"C:\ProgramData\Tordeto\PRIVEVEX.NOAH\Debug");
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Each click opens a separate, non-modal viewer window.
            new logViewerGUI().Show();
        }

        #region IPlugin Members
        public System.Drawing.Icon CaptionIcon
        {
            get { return null; }
        }

        public string Caption
        {
            get { return "NOAH Log Viewer"; }
        }

        public int SubIndex
        {
            get { return 0; }
        }


        public bool HasTrayMenu
        {
            get { return true; }
        }

        public bool CanClose()
        {
            return true;
        }



        public INOAHConsoleObject NOAHConsoleObject
        {

            get
            {
                return _NOAHConsoleObject;
            }
            set
            {
                _NOAHConsoleObject = value;
            }
        }

        public string GroupCaption
        {
            get { return "PRIVEVEX.NOAH.NoahLogUtil"; }
        }

        public void AddTrayMenu(System.Windows.Forms.MenuItem itm)
        {
            // Items are kept in _pluginMenu in the order they arrive.
            _pluginMenu.MenuItems.Add(itm);
        }

        public int Group
        {
            get { return 0; }
        }

        public List<SubItem> SubItems
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// This method is called by the console if the user selects an item from the menu
        /// </summary>
        /// <param name="guid"></param>
        public void ActivateSubItem(Guid guid)
        {
        }

        public bool Initialize()
        {

            return true;
        }

        public PluginType Plugin
        {
            get
            {
                return PluginType.NOAH_CONSOLE_PLUGIN;
            }
        }

        public object SendMessage(PluginMsg Msg)
        {

            return null;
        }
        #endregion


    }

    /// <summary>
    /// One row of the debug-level editor: a config file name, the log file it writes and five level
    /// flags. SetDebugLevelViewModel.Init sets exactly one flag. setDebugLevel.okButton_Click
    /// writes back the first true flag in DEBUG, INFO, WARN, ERROR, FATAL order, or NONE when no
    /// flag is set.
    /// </summary>
    public class DebugLevelObject : ViewModelBase
    {
        private String _configFileName;
        private String _logFileName;
        private bool _isDebug;
        private bool _isInfo;
        private bool _isWarn;
        private bool _isError;
        private bool _isFatal;

        public String ConfigFileName
        {
            get { return _configFileName; }
            set { _configFileName = value; }
        }

        public String LogFileName
        {
            get { return _logFileName; }
            set { _logFileName = value; }
        }

        public bool IsDebug
        {
            get { return _isDebug; }
            set { _isDebug = value; }
        }

        public bool IsInfo
        {
            get { return _isInfo; }
            set { _isInfo = value; }
        }

        public bool IsWarn
        {
            get { return _isWarn; }
            set { _isWarn = value; }
        }

        public bool IsError
        {
            get { return _isError; }
            set { _isError = value; }
        }

        public bool IsFatal
        {
            get { return _isFatal; }
            set { _isFatal = value; }
        }
    }
}
