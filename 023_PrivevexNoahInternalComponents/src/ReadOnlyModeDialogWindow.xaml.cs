namespace Privevex.Noah.InternalComponents {
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class ReadOnlyModeDialogWindow : Window {
        private MessageBoxResult _result;

        /// <summary>
        /// The four option flags are registered with a default of false, so a fresh window starts
        /// with no option chosen. Each registered name must match its CLR wrapper for XAML bindings
        /// to resolve.
        /// </summary>
        public static readonly DependencyProperty IsEditCheckedProperty = DependencyProperty.Register("IsEditChecked", typeof(bool), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsCopyCheckedProperty = DependencyProperty.Register("IsCopyChecked", typeof(bool), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsNewCheckedProperty = DependencyProperty.Register("IsNewChecked", typeof(bool), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsCancelCheckedProperty = DependencyProperty.Register("IsCancelChecked", typeof(bool), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// This registration is keyed to this window's type, so it is separate from the Title
        /// property the base Window class already defines.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// The default is 0 when no language is set. Registration uses plain PropertyMetadata,
        /// unlike the UIPropertyMetadata on the other properties.
        /// </summary>
        public static readonly DependencyProperty LanguageIDProperty = DependencyProperty.Register("LanguageID", typeof(int), typeof(ReadOnlyModeDialogWindow), new PropertyMetadata(default(int)));
        /// <summary>
        /// The text properties below default to string.Empty rather than null, so a binding to an
        /// unset text shows an empty string.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyConfirmationCancelProperty = DependencyProperty.Register("ReadOnlyConfirmationCancel", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// These properties hold the texts for the confirmation variant: a description, then an
        /// option label and a tooltip for each of edit, copy and new.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyConfirmationDescriptionProperty = DependencyProperty.Register("ReadOnlyConfirmationDescription", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionCopyProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionCopy", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionCopyToolTipProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionCopyToolTip", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionEditProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionEdit", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionEditToolTipProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionEditToolTip", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionNewProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionNew", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionNewToolTipProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionNewToolTip", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// These properties hold the texts for the yes/no/cancel variant of the dialog.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyModeProperty = DependencyProperty.Register("ReadOnlyMode", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyModeDescriptionProperty = DependencyProperty.Register("ReadOnlyModeDescription", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyModeOptionCancelProperty = DependencyProperty.Register("ReadOnlyModeOptionCancel", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyModeOptionNoProperty = DependencyProperty.Register("ReadOnlyModeOptionNo", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyModeOptionYesProperty = DependencyProperty.Register("ReadOnlyModeOptionYes", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The InitializeComponent call must come first, because named XAML elements are null until
        /// it has run.
        /// </summary>
        public ReadOnlyModeDialogWindow() {
            InitializeComponent();
        }

        public MessageBoxResult MessageBoxResult {
            get {
                return MessageBoxResult.None;
            }
            private set {
            }
        }

        public bool IsEditChecked {
            get {
                return true;
            }
            set {
            }
        }

        public bool IsCopyChecked {
            get {
                return true;
            }
            set {
            }
        }

        public bool IsNewChecked {
            get {
                return true;
            }
            set {
            }
        }

        public bool IsCancelChecked {
            get {
                return true;
            }
            set {
            }
        }

        public string Title {
            get {
                return null;
            }
            set {
            }
        }

        public int LanguageID {
            get {
                return 0;
            }
            set {
            }
        }

        public string ReadOnlyConfirmationCancel {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyConfirmationDescription {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyConfirmationOptionCopy {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyConfirmationOptionCopyToolTip {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyConfirmationOptionEdit {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyConfirmationOptionEditToolTip {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyConfirmationOptionNew {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyConfirmationOptionNewToolTip {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyMode {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyModeDescription {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyModeOptionCancel {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyModeOptionNo {
            get {
                return null;
            }
            set {
            }
        }

        public string ReadOnlyModeOptionYes {
            get {
                return null;
            }
            set {
            }
        }

        /// <summary>
        /// This overload takes only a language id and answers with a MessageBoxResult, so callers
        /// of it expect yes/no/cancel style results.
        /// </summary>
        public static MessageBoxResult ShowDialog(int languageID) {
            return MessageBoxResult.None;
        }

        /// <summary>
        /// This overload is for the edit/copy/new/cancel choice, and it answers with an int, not a
        /// MessageBoxResult. Its parameters supply every confirmation text, the title and the
        /// language id.
        /// </summary>
        public static int ShowDialog(string ReadOnlyConfirmationDescription, string ReadOnlyConfirmationOptionEdit, string ReadOnlyConfirmationOptionEditToolTip, string ReadOnlyConfirmationOptionCopy, string ReadOnlyConfirmationOptionCopyToolTip, string ReadOnlyConfirmationOptionNew, string ReadOnlyConfirmationOptionNewToolTip, string ReadOnlyConfirmationCancel, string title, int langaugeId) {
            return 0;
        }

        /// <summary>
        /// Click handler wired from XAML. Its signature must keep the RoutedEventHandler shape.
        /// </summary>
        private void OnOkClicked(object sender, RoutedEventArgs e) {
        }
    }
}
