using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Privevex.Log4Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using WPFLocalizeExtension.Extensions;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// The Text class is used to handle:
    /// Texts in the Noah Static Text Strings file
    /// Texts in the Noah Help Text file
    /// Error messages in the Noah Static Text Strings file
    /// </summary>
    public static class Text
    {
        /// <summary>
        /// One shared LocTextExtension instance, created once when the Text class is first used and
        /// reused by every caller.
        /// </summary>
        static LocTextExtension _locText = new LocTextExtension();
        static string ResourceName = "CommonUtilResources";
        static string ErrorMessagesRes = "ErrorMessagesRes";

        /// <summary>
        /// Language is a culture LCID; texts are looked up in it from now on. Returns the language
        /// now in use.
        /// </summary>
        public static int SetLanguage(int Language)
        {
            lock (_locText)
            {
                _locText.ForceCulture = new CultureInfo(Language).Name;
            }
            return GetLanguage();
        }

        public static int GetLanguage()
        {
            // Until SetLanguage is called, the current UI culture.
            lock (_locText)
            {
                return string.IsNullOrEmpty(_locText.ForceCulture) ? CultureInfo.CurrentUICulture.LCID : new CultureInfo(_locText.ForceCulture).LCID;
            }
        }

        /// <summary>
        /// Gets the specified string from the Noah Static Text String file.
        /// </summary>
        /// <param name="ResNameResID"></param>
        /// <returns></returns>
        public static string Get(string ResNameResID)
        {
            // Null when the file has no such string, so callers that format or display the
            // result must handle null.
            return Resolve(ResourceName, ResNameResID);
        }

        /// <summary>
        /// Looks the key up in the named resource file of this assembly, in the language set.
        /// </summary>
        static string Resolve(string resourceName, string key)
        {
            string text;
            lock (_locText)
            {
                _locText.Assembly = typeof(Text).Assembly.GetName().Name;
                _locText.Dict = resourceName;
                _locText.Key = key;
                _locText.ResolveLocalizedValue(out text);
            }
            return text;
        }

        #region Error
        /// <summary>
        /// Loads the error info for the ResID from the ErrorMessage Res file, 
        /// for internal use only. Note the return value.
        /// </summary>
        /// <param name="ResID"></param>
        /// <param name="ErrorID"></param>
        /// <param name="Titel"></param>
        /// <param name="Msg"></param>
        /// <returns>True if ok, False otherwise</returns>
        private static bool GetError2(string ResID, out int ErrorID, out string Titel, out string Msg)
        {
            // An entry holds the error number, the title and the text, separated by '|'.
            ErrorID = 0;
            Titel = null;
            Msg = null;

            string entry = Resolve(ErrorMessagesRes, ResID);
            if (entry == null)
                return false;

            string[] parts = entry.Split('|');
            if (parts.Length != 3 || !int.TryParse(parts[0], out ErrorID))
                return false;

            Titel = parts[1];
            Msg = parts[2];
            return true;
        }

        /// <summary>
        /// Sets this modules behavior on an error that must shutdown the app
        /// </summary>
        /// <param name="ResName"></param>
        /// <param name="ErrorID"></param>
        /// <param name="Titel"></param>
        /// <param name="Msg"></param>
        private static void FatalError(string ResName, out int ErrorID, out string Titel, out string Msg)
        {
            // The error is logged and reported as -1 with the resource name for title and text;
            // the caller shuts the app down.
            CLog.LogError("No error message " + ResName + " in " + ErrorMessagesRes);
            ErrorID = -1;
            Titel = ResName;
            Msg = ResName;
        }

        /// <summary>
        /// Gets an error message for the Resource
        /// ID specified.
        /// </summary>
        /// <param name="ResID">Resource ID to look up in the ErrorMessagesRes resource file.</param>
        /// <param name="ErrorID">The error code for lookup purposes from where this
        /// function was called.</param>
        /// <param name="Titel">The error message title from the resource file.</param>
        /// <param name="Msg">The error message text description from the resource file.</param>
        public static void GetError(string ResID, out int ErrorID, out string Titel, out string Msg)
        {
            if (!GetError2(ResID, out ErrorID, out Titel, out Msg))
                FatalError(ResID, out ErrorID, out Titel, out Msg);
        }
        #endregion

        #region Help and Documentation
        /// <summary>
        /// fileName falls back to "NoahHelp" when omitted; the help file is a .chm file.
        /// </summary>
        static string BuildHelpFileName(string applicationDir, string fileName = "NoahHelp")
        {
            return Path.ChangeExtension(Path.Combine(applicationDir, fileName), ".chm");
        }

        /// <summary>
        /// Opens and loads the context sensitive help file
        /// assumes the context sensitive HelpFile is
        /// relative to the executing applications path
        /// </summary>
        /// <returns></returns>
        public static bool LoadHelpText(HelpTextID ht)
        {
            return LoadHelpText(ht, AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Opens and loads the context sensitive help file
        /// Supply the path to the Noah Main Window installation directory.
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="LocationToNoahInst"></param>
        /// <returns></returns>
        public static bool LoadHelpText(HelpTextID ht, string LocationToNoahInst)
        {
            return LoadHelpText(ht, LocationToNoahInst, "NoahHelp");
        }

        /// <summary>
        /// Opens and loads the context sensitive help file
        /// Supply the help file name in the helpFileName parameter.
        /// If this method is called by another thread than the one
        /// that Noah runs in the helpFileName will be overwritten with
        /// the value in the Noah.Properties.Settings.Default.ContextHelpFile
        /// property.
        /// This will not work when there are more than one Noah instance started
        /// because each instance has a unique HelpFile name.
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="LocationToNoahInst"></param>
        /// <param name="helpFileName"></param>
        /// <returns></returns>
        public static bool LoadHelpText(HelpTextID ht, string LocationToNoahInst, string helpFileName)
        {
            // False when there is no such help file. The thread-dependent override in the
            // summary does not happen in this body.
            string helpFile = BuildHelpFileName(LocationToNoahInst, helpFileName);
            if (!File.Exists(helpFile))
                return false;

            // The HTML Help viewer opens the file at the topic's map id.
            Process.Start("hh.exe", "-mapid " + (int)ht + " \"" + helpFile + "\"");
            return true;
        }
        #endregion
    }
    /// <summary>
    /// Helpclass
    /// </summary>
    public static class HelpProvider
    {
        /// <summary>
        /// Attached property
        /// </summary>
        public static readonly DependencyProperty TopicIDProperty;

        /// <summary>
        /// Anchor for handeling online (F1) keyborad help
        /// </summary>
        static HelpProvider()
        {
            // The type initializer runs once per AppDomain, on first access to a HelpProvider
            // member, such as XAML setting TopicID. Until then F1 is not bound. Without metadata,
            // the attached property defaults to default(HelpTextID).
            TopicIDProperty = DependencyProperty.RegisterAttached("TopicID", typeof(HelpTextID), typeof(HelpProvider));

            // Registers the F1 keyboard help button for current element and all decendents.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        /// <summary>
        /// Checks to see if the current item(Button) has a helptopic assigned and if so we allow to display the help
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DependencyObject element = sender as DependencyObject;
            e.CanExecute = element != null && element.ReadLocalValue(TopicIDProperty) != DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Gets the topic id for the curent element and loades it into the OnlineHelpViewer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Text.LoadHelpText(GetTopicID((DependencyObject)sender));
        }

        /// <summary>
        /// default(HelpTextID) when obj has no topic. The XAML parser needs this Get/Set pair named
        /// after "TopicID" to accept the attached property syntax.
        /// </summary>
        public static HelpTextID GetTopicID(DependencyObject obj)
        {
            return (HelpTextID)obj.GetValue(TopicIDProperty);
        }

        /// <summary>
        /// The name must stay SetTopicID to match the registered "TopicID" property.
        /// </summary>
        public static void SetTopicID(DependencyObject obj, HelpTextID value)
        {
            obj.SetValue(TopicIDProperty, value);
        }
    }
}
