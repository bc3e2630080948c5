/*
 * Implements a modal message dialog. Each static entry point builds a new CustomMessageBox and
 * copies the message, caption, button set and icon into its dependency properties. Some entry
 * points also set the owner, language id or title. Each one then picks a packaged image for the
 * icon and blocks in ShowDialog until the window closes. The OK and Cancel handlers store the
 * choice in _result and close the window, and the entry point reads it back through
 * MessageBoxResult once ShowDialog returns. A dialog closed any other way reports
 * MessageBoxResult.None, the zero value of the enum.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Privevex.Noah.ExternalComponents;

namespace Privevex.Noah.InternalComponents
{
    public partial class CustomMessageBox
    {
        /// <summary>
        /// Holds the button outcome. It starts as None, the enum default, and only ok_Click and
        /// cancel_Click change it.
        /// </summary>
        private MessageBoxResult _result;

        /// <summary>
        /// The dialog's inputs are stored as dependency properties so the XAML side can bind to
        /// them. Title defaults to null, and only ShowDialogWithTitle assigns it.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CustomMessageBox), new PropertyMetadata(null));
        /// <summary>
        /// Keeps its default 0 when ShowDialogAlwaysOnTop opens the dialog, and also for the
        /// overloads that route through it.
        /// </summary>
        public static readonly DependencyProperty LanguageIDProperty = DependencyProperty.Register("LanguageID", typeof(int), typeof(CustomMessageBox), new PropertyMetadata(0));
        /// <summary>
        /// Defaults to None, and no entry point in this class assigns it.
        /// </summary>
        public static readonly DependencyProperty DefaultResultProperty = DependencyProperty.Register("DefaultResult", typeof(MessageBoxResult), typeof(CustomMessageBox), new UIPropertyMetadata(MessageBoxResult.None));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(CustomMessageBox), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(CustomMessageBox), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// When unset, the defaults give OK as the button set and None as the icon, which yields no
        /// image.
        /// </summary>
        public static readonly DependencyProperty MessageBoxButtonProperty = DependencyProperty.Register("MessageBoxButton", typeof(MessageBoxButton), typeof(CustomMessageBox), new UIPropertyMetadata(MessageBoxButton.OK));
        public static readonly DependencyProperty MessageBoxImageProperty = DependencyProperty.Register("MessageBoxImage", typeof(MessageBoxImage), typeof(CustomMessageBox), new UIPropertyMetadata(MessageBoxImage.None));

        public CustomMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read-only to callers. It is meaningful once ShowDialog has returned, because only the
        /// click handlers write _result, just before Close.
        /// </summary>
        public MessageBoxResult MessageBoxResult
        {
            get { return _result; }
            private set { _result = value; }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public int LanguageID
        {
            get { return (int)GetValue(LanguageIDProperty); }
            set { SetValue(LanguageIDProperty, value); }
        }

        public MessageBoxResult DefaultResult
        {
            get { return (MessageBoxResult)GetValue(DefaultResultProperty); }
            set { SetValue(DefaultResultProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public MessageBoxButton MessageBoxButton
        {
            get { return (MessageBoxButton)GetValue(MessageBoxButtonProperty); }
            set { SetValue(MessageBoxButtonProperty, value); }
        }

        public MessageBoxImage MessageBoxImage
        {
            get { return (MessageBoxImage)GetValue(MessageBoxImageProperty); }
            set { SetValue(MessageBoxImageProperty, value); }
        }

        /// <summary>
        /// Shows the dialog like ShowDialogAlwaysOnTop, for callers that need no result.
        /// </summary>
        public static void Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            ShowDialogAlwaysOnTop(message, caption, button, icon);
        }

        /// <summary>
        /// Shows an Information dialog with an empty caption and no owner; the language id 999 is
        /// passed on to the dialog by the overload it calls.
        /// </summary>
        public static MessageBoxResult ShowDialog(string message)
        {
            return ShowDialog(null, message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information, 999);
        }

        /// <summary>
        /// The owner and languageID arguments are applied to the dialog before it is shown.
        /// </summary>
        public static MessageBoxResult ShowDialog(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage icon, int languageID)
        {
            CustomMessageBox dlg = new CustomMessageBox();
            dlg.Owner = owner;
            dlg.Message = message;
            dlg.Caption = caption;
            dlg.MessageBoxButton = button;
            dlg.MessageBoxImage = icon;
            dlg.LanguageID = languageID;
            // The image is assigned to the named control directly rather than through a binding.
            // For MessageBoxImage.None it becomes null and the control shows nothing.
            dlg.imgIcon.Source = GetSystemImage(icon);
            // Keeps the dialog above windows that are not topmost, even when Owner is null.
            dlg.Topmost = true;
            // Blocks until the window closes, so the result read on the next line is final.
            dlg.ShowDialog();
            return dlg.MessageBoxResult;
        }

        /// <summary>
        /// languageID is dropped here; only the overload taking an owner and ShowDialogWithTitle
        /// pass a language id to the dialog.
        /// </summary>
        public static MessageBoxResult ShowDialog(string message, string caption, MessageBoxButton button, MessageBoxImage icon, int languageID)
        {
            return ShowDialogAlwaysOnTop(message, caption, button, icon);
        }

        /// <summary>
        /// Takes the same steps as the owner overload but without Owner and LanguageID, so
        /// LanguageID stays at its default 0.
        /// </summary>
        public static MessageBoxResult ShowDialogAlwaysOnTop(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            CustomMessageBox dlg = new CustomMessageBox();
            dlg.Message = message;
            dlg.Caption = caption;
            dlg.MessageBoxButton = button;
            dlg.MessageBoxImage = icon;
            dlg.imgIcon.Source = GetSystemImage(icon);
            dlg.Topmost = true;
            dlg.ShowDialog();
            return dlg.MessageBoxResult;
        }

        /// <summary>
        /// The only entry point that sets Title before the dialog is shown.
        /// </summary>
        public static MessageBoxResult ShowDialogWithTitle(string title, string message, string caption, MessageBoxButton button, MessageBoxImage icon, int languageID)
        {
            // Unlike the other entry points, this one does not set Topmost, so the window keeps
            // the default z-order behaviour.
            CustomMessageBox dlg = new CustomMessageBox();
            dlg.Title = title;
            dlg.Message = message;
            dlg.Caption = caption;
            dlg.MessageBoxButton = button;
            dlg.MessageBoxImage = icon;
            dlg.LanguageID = languageID;
            dlg.imgIcon.Source = GetSystemImage(icon);
            dlg.ShowDialog();
            return dlg.MessageBoxResult;
        }

        /// <summary>
        /// Question reuses the Information image. The enum aliases Hand, Stop, Asterisk and
        /// Exclamation share values with Error, Information and Warning, so they reach the same
        /// cases. None and any other value yield null.
        /// </summary>
        private static System.Windows.Media.ImageSource GetSystemImage(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Error:
                    // Pack URI resolves the image from the Privevex.Noah.InternalComponents assembly, so
                    // the file must be built into it as a Resource.
                    return new BitmapImage(new System.Uri(@"pack://application:,,,/Privevex.Noah.InternalComponents;Component/Images/EldeRix_Error-01.png", System.UriKind.Absolute)) as BitmapSource;
                case MessageBoxImage.Information:
                    return new BitmapImage(new System.Uri(@"pack://application:,,,/Privevex.Noah.InternalComponents;Component/Images/EldeRix_Info-01.png", System.UriKind.Absolute)) as BitmapSource;
                case MessageBoxImage.Question:
                    return new BitmapImage(new System.Uri(@"pack://application:,,,/Privevex.Noah.InternalComponents;Component/Images/EldeRix_Info-01.png", System.UriKind.Absolute)) as BitmapSource;
                case MessageBoxImage.Warning:
                    return new BitmapImage(new System.Uri(@"pack://application:,,,/Privevex.Noah.InternalComponents;Component/Images/EldeRix_Warning-01.png", System.UriKind.Absolute)) as BitmapSource;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Records OK before closing. Close ends the modal loop, and the waiting entry point then
        /// reads this value.
        /// </summary>
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.OK;
            this.Close();
        }

        /// <summary>
        /// Works like ok_Click but records Cancel. No handler in this class produces Yes or No,
        /// whatever MessageBoxButton value was passed.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}
