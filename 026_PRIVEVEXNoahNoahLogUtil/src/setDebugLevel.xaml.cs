/*
 * Runs the debug-level editor window. The constructor fills a SetDebugLevelViewModel from the
 * DataDirectory folder and binds it. OK writes each row's chosen level back into its config file
 * before closing.
 */
using System;


using System.Windows;
using System.Windows.Controls;


using NOAHConsoleLib.Common;
using log4net;


using PRIVEVEX.Noah.NoahLogUtil.ViewModel;



namespace PRIVEVEX.Noah.NoahLogUtil
{
    /// <summary>
    /// Interaction logic for setDebugLevel.xaml
    /// </summary>
    public partial class setDebugLevel : Window
    {
        private  PRIVEVEX.Noah.NoahLogUtil.ViewModel.SetDebugLevelViewModel vm;

        public setDebugLevel()
        {
            InitializeComponent();
            vm = new PRIVEVEX.Noah.NoahLogUtil.ViewModel.SetDebugLevelViewModel();
            // Init runs before DataContext is set, so the bound list is complete when bindings
            // first read it.
            vm.Init();
            DataContext = vm;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // The first true flag wins, checked in DEBUG, INFO, WARN, ERROR, FATAL order; a row
            // with no flag set writes NONE.
            foreach (DebugLevelObject obj in listView.Items)
            {
                getSetConfigValues getSetValues = new getSetConfigValues();
                String loggerLevel;
                if ((bool)obj.IsDebug == true)
                {
                    loggerLevel = "DEBUG";
                }
                else if ((bool)obj.IsInfo == true)
                {
                    loggerLevel = "INFO";
                }
                else if ((bool)obj.IsWarn == true)
                {
                    loggerLevel = "WARN";

                }
                else if ((bool)obj.IsError == true)
                {
                    loggerLevel = "ERROR";
                }
                else if ((bool)obj.IsFatal == true)
                {
                    loggerLevel = "FATAL";
                }
                else
                {
                    loggerLevel = "NONE";
                }
                // The path is plain concatenation, so DataDirectory must end with a separator:
                // C:\Logs\ plus a.config gives C:\Logs\a.config. A write that throws stops the
                // loop and leaves the window open.
                getSetValues.setConfigValue(System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString() + obj.ConfigFileName,loggerLevel);
            }
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }



    }
}
