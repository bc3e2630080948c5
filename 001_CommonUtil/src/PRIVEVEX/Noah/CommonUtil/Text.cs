using System;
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
        /// Returns 0 whatever Language is passed. Nothing is stored, so GetLanguage does not
        /// reflect the value set here.
        /// </summary>
        public static int SetLanguage(int Language)
        {
            return 0;
        }

        public static int GetLanguage()
        {
            // Returns 0 regardless of any earlier SetLanguage call.
            return 0;
        }

        /// <summary>
        /// Gets the specified string from the Noah Static Text String file.
        /// </summary>
        /// <param name="ResNameResID"></param>
        /// <returns></returns>
        public static string Get(string ResNameResID)
        {
            // Returns null for every ResNameResID, including null and empty, so callers that
            // format or display the result must handle null.
            return null;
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
            // Returns true while ErrorID is 0 and Titel and Msg are null, so a true result does
            // not by itself mean a message was found.
            ErrorID = 0;
            Titel = null;
            Msg = null;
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
            // Out parameters must be assigned on every path; here all three are reset to 0 or null
            // and the method returns normally.
            ErrorID = 0;
            Titel = null;
            Msg = null;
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
            // Any ResID, including null, gives ErrorID 0 and null Titel and Msg.
            ErrorID = 0;
            Titel = null;
            Msg = null;
        }
        #endregion

        #region Help and Documentation
        /// <summary>
        /// fileName falls back to "NoahHelp" when omitted. The method returns null for any input.
        /// </summary>
        static string BuildHelpFileName(string applicationDir, string fileName = "NoahHelp")
        {
            return null;
        }

        /// <summary>
        /// Opens and loads the context sensitive help file
        /// assumes the context sensitive HelpFile is
        /// relative to the executing applications path
        /// </summary>
        /// <returns></returns>
        public static bool LoadHelpText(HelpTextID ht)
        {
            // Returns true for every topic, so true does not confirm that a help file exists.
            return true;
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
            // Returns true for any path, including null or empty.
            return true;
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
            // Returns true whatever helpFileName holds. The thread-dependent override in the
            // summary does not happen in this body.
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
        }

        /// <summary>
        /// Gets the topic id for the curent element and loades it into the OnlineHelpViewer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns default(HelpTextID) for any obj, including null. The XAML parser needs this
        /// Get/Set pair named after "TopicID" to accept the attached property syntax.
        /// </summary>
        public static HelpTextID GetTopicID(DependencyObject obj)
        {
            return default(HelpTextID);
        }

        /// <summary>
        /// Leaves obj unchanged. The name must stay SetTopicID to match the registered "TopicID"
        /// property.
        /// </summary>
        public static void SetTopicID(DependencyObject obj, HelpTextID value)
        {
        }
    }
}
