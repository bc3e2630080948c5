/*
 * Shows a modal read-only-mode dialog and turns the user's choice into a result for the caller.
 * Two static ShowDialog entry points fill different groups of text properties. One looks up the
 * ReadOnlyMode texts by language. The other takes the ReadOnlyConfirmation texts and a title as
 * arguments. Both open the window modally and read MessageBoxResult after it closes. While the
 * window is open, the OK handler reads the edit, copy and new check flags in that order, stores
 * the matching MessageBoxResult and closes the window. The second entry point then maps that
 * result to an index from 0 to 3.
 */
namespace Privevex.Noah.InternalComponents {
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class ReadOnlyModeDialogWindow : Window {
        /// <summary>
        /// Backing value for MessageBoxResult. It stays MessageBoxResult.None, the enum default,
        /// unless OnOkClicked runs, so closing the window any other way leaves None.
        /// </summary>
        private MessageBoxResult _result;

        /// <summary>
        /// The check flags all default to false. OnOkClicked reads edit, copy and new in that
        /// order. IsCancelChecked is not read there, because Cancel is the fall-through when none
        /// of the other three is true.
        /// </summary>
        public static readonly DependencyProperty IsEditCheckedProperty = DependencyProperty.Register("IsEditChecked", typeof(bool), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsCopyCheckedProperty = DependencyProperty.Register("IsCopyChecked", typeof(bool), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsNewCheckedProperty = DependencyProperty.Register("IsNewChecked", typeof(bool), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsCancelCheckedProperty = DependencyProperty.Register("IsCancelChecked", typeof(bool), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// Registered on this class under the same name as Window's own Title. The Title property
        /// below hides Window.Title, so setting it here stores a value separate from the window's
        /// caption property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Language number, default 0. Both ShowDialog overloads set it, and the first one also
        /// passes it to the text lookup.
        /// </summary>
        public static readonly DependencyProperty LanguageIDProperty = DependencyProperty.Register("LanguageID", typeof(int), typeof(ReadOnlyModeDialogWindow), new PropertyMetadata(default(int)));
        /// <summary>
        /// Text properties default to an empty string. The ShowDialog overload taking a language
        /// fills the ReadOnlyMode group. The overload taking strings fills the ReadOnlyConfirmation
        /// group plus Title. Whichever group a caller's overload does not fill stays empty.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyConfirmationCancelProperty = DependencyProperty.Register("ReadOnlyConfirmationCancel", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Description, option labels and tool tips for the confirmation variant. The ShowDialog
        /// overload taking strings copies its arguments into these one for one.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyConfirmationDescriptionProperty = DependencyProperty.Register("ReadOnlyConfirmationDescription", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionCopyProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionCopy", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionCopyToolTipProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionCopyToolTip", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionEditProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionEdit", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionEditToolTipProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionEditToolTip", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionNewProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionNew", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyConfirmationOptionNewToolTipProperty = DependencyProperty.Register("ReadOnlyConfirmationOptionNewToolTip", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty ReadOnlyModeProperty = DependencyProperty.Register("ReadOnlyMode", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyModeDescriptionProperty = DependencyProperty.Register("ReadOnlyModeDescription", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyModeOptionCancelProperty = DependencyProperty.Register("ReadOnlyModeOptionCancel", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyModeOptionNoProperty = DependencyProperty.Register("ReadOnlyModeOptionNo", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ReadOnlyModeOptionYesProperty = DependencyProperty.Register("ReadOnlyModeOptionYes", typeof(string), typeof(ReadOnlyModeDialogWindow), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// InitializeComponent loads the window's markup. The static ShowDialog methods set
        /// properties only after this constructor returns.
        /// </summary>
        public ReadOnlyModeDialogWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Outcome of the dialog, read by both ShowDialog overloads once the modal window has
        /// closed. The setter is private, so within this class it changes only through OnOkClicked.
        /// The property shares its name with its type, and C# resolves MessageBoxResult.Yes in
        /// OnOkClicked to the enum member, not to this property.
        /// </summary>
        public MessageBoxResult MessageBoxResult {
            get {
                return _result;
            }
            private set {
                _result = value;
            }
        }

        /// <summary>
        /// Wrapper over the dependency property. The same GetValue/SetValue pattern with a cast to
        /// the registered type is repeated for each property below.
        /// </summary>
        public bool IsEditChecked {
            get {
                return (bool)GetValue(IsEditCheckedProperty);
            }
            set {
                SetValue(IsEditCheckedProperty, value);
            }
        }

        public bool IsCopyChecked {
            get {
                return (bool)GetValue(IsCopyCheckedProperty);
            }
            set {
                SetValue(IsCopyCheckedProperty, value);
            }
        }

        public bool IsNewChecked {
            get {
                return (bool)GetValue(IsNewCheckedProperty);
            }
            set {
                SetValue(IsNewCheckedProperty, value);
            }
        }

        public bool IsCancelChecked {
            get {
                return (bool)GetValue(IsCancelCheckedProperty);
            }
            set {
                SetValue(IsCancelCheckedProperty, value);
            }
        }

        public string Title {
            get {
                return (string)GetValue(TitleProperty);
            }
            set {
                SetValue(TitleProperty, value);
            }
        }

        public int LanguageID {
            get {
                return (int)GetValue(LanguageIDProperty);
            }
            set {
                SetValue(LanguageIDProperty, value);
            }
        }

        public string ReadOnlyConfirmationCancel {
            get {
                return (string)GetValue(ReadOnlyConfirmationCancelProperty);
            }
            set {
                SetValue(ReadOnlyConfirmationCancelProperty, value);
            }
        }

        public string ReadOnlyConfirmationDescription {
            get {
                return (string)GetValue(ReadOnlyConfirmationDescriptionProperty);
            }
            set {
                SetValue(ReadOnlyConfirmationDescriptionProperty, value);
            }
        }

        public string ReadOnlyConfirmationOptionCopy {
            get {
                return (string)GetValue(ReadOnlyConfirmationOptionCopyProperty);
            }
            set {
                SetValue(ReadOnlyConfirmationOptionCopyProperty, value);
            }
        }

        public string ReadOnlyConfirmationOptionCopyToolTip {
            get {
                return (string)GetValue(ReadOnlyConfirmationOptionCopyToolTipProperty);
            }
            set {
                SetValue(ReadOnlyConfirmationOptionCopyToolTipProperty, value);
            }
        }

        public string ReadOnlyConfirmationOptionEdit {
            get {
                return (string)GetValue(ReadOnlyConfirmationOptionEditProperty);
            }
            set {
                SetValue(ReadOnlyConfirmationOptionEditProperty, value);
            }
        }

        public string ReadOnlyConfirmationOptionEditToolTip {
            get {
                return (string)GetValue(ReadOnlyConfirmationOptionEditToolTipProperty);
            }
            set {
                SetValue(ReadOnlyConfirmationOptionEditToolTipProperty, value);
            }
        }

        public string ReadOnlyConfirmationOptionNew {
            get {
                return (string)GetValue(ReadOnlyConfirmationOptionNewProperty);
            }
            set {
                SetValue(ReadOnlyConfirmationOptionNewProperty, value);
            }
        }

        public string ReadOnlyConfirmationOptionNewToolTip {
            get {
                return (string)GetValue(ReadOnlyConfirmationOptionNewToolTipProperty);
            }
            set {
                SetValue(ReadOnlyConfirmationOptionNewToolTipProperty, value);
            }
        }

        public string ReadOnlyMode {
            get {
                return (string)GetValue(ReadOnlyModeProperty);
            }
            set {
                SetValue(ReadOnlyModeProperty, value);
            }
        }

        public string ReadOnlyModeDescription {
            get {
                return (string)GetValue(ReadOnlyModeDescriptionProperty);
            }
            set {
                SetValue(ReadOnlyModeDescriptionProperty, value);
            }
        }

        public string ReadOnlyModeOptionCancel {
            get {
                return (string)GetValue(ReadOnlyModeOptionCancelProperty);
            }
            set {
                SetValue(ReadOnlyModeOptionCancelProperty, value);
            }
        }

        public string ReadOnlyModeOptionNo {
            get {
                return (string)GetValue(ReadOnlyModeOptionNoProperty);
            }
            set {
                SetValue(ReadOnlyModeOptionNoProperty, value);
            }
        }

        public string ReadOnlyModeOptionYes {
            get {
                return (string)GetValue(ReadOnlyModeOptionYesProperty);
            }
            set {
                SetValue(ReadOnlyModeOptionYesProperty, value);
            }
        }

        /// <summary>
        /// Opens the ReadOnlyMode variant for the given language and returns the raw
        /// MessageBoxResult. It gives Yes, No or OK from the checked option, Cancel when none of
        /// those three is checked at OK, and None when the window is closed without OK. This
        /// overload does not set Title.
        /// </summary>
        public static MessageBoxResult ShowDialog(int languageID) {
            ReadOnlyModeDialogWindow dlg = new ReadOnlyModeDialogWindow();
            dlg.LanguageID = languageID;
            // The texts of this variant are looked up by their property names in the language.
            dlg.ReadOnlyMode = InternalLocaleKeyToValueConverter.GetText("ReadOnlyMode", languageID);
            dlg.ReadOnlyModeDescription = InternalLocaleKeyToValueConverter.GetText("ReadOnlyModeDescription", languageID);
            dlg.ReadOnlyModeOptionYes = InternalLocaleKeyToValueConverter.GetText("ReadOnlyModeOptionYes", languageID);
            dlg.ReadOnlyModeOptionNo = InternalLocaleKeyToValueConverter.GetText("ReadOnlyModeOptionNo", languageID);
            dlg.ReadOnlyModeOptionCancel = InternalLocaleKeyToValueConverter.GetText("ReadOnlyModeOptionCancel", languageID);
            // Window.ShowDialog blocks until the window closes. Its bool? result is ignored, and
            // the choice is taken from MessageBoxResult instead.
            dlg.ShowDialog();
            return dlg.MessageBoxResult;
        }

        /// <summary>
        /// Opens the ReadOnlyConfirmation variant with caller-supplied texts instead of looked-up
        /// ones, plus a title, and returns the chosen option as an index. The parameters carry the
        /// same names as the properties they fill.
        /// </summary>
        public static int ShowDialog(string ReadOnlyConfirmationDescription, string ReadOnlyConfirmationOptionEdit, string ReadOnlyConfirmationOptionEditToolTip, string ReadOnlyConfirmationOptionCopy, string ReadOnlyConfirmationOptionCopyToolTip, string ReadOnlyConfirmationOptionNew, string ReadOnlyConfirmationOptionNewToolTip, string ReadOnlyConfirmationCancel, string title, int langaugeId) {
            ReadOnlyModeDialogWindow dlg = new ReadOnlyModeDialogWindow();
            dlg.ReadOnlyConfirmationDescription = ReadOnlyConfirmationDescription;
            dlg.ReadOnlyConfirmationOptionEdit = ReadOnlyConfirmationOptionEdit;
            dlg.ReadOnlyConfirmationOptionEditToolTip = ReadOnlyConfirmationOptionEditToolTip;
            dlg.ReadOnlyConfirmationOptionCopy = ReadOnlyConfirmationOptionCopy;
            dlg.ReadOnlyConfirmationOptionCopyToolTip = ReadOnlyConfirmationOptionCopyToolTip;
            dlg.ReadOnlyConfirmationOptionNew = ReadOnlyConfirmationOptionNew;
            dlg.ReadOnlyConfirmationOptionNewToolTip = ReadOnlyConfirmationOptionNewToolTip;
            dlg.ReadOnlyConfirmationCancel = ReadOnlyConfirmationCancel;
            dlg.Title = title;
            dlg.LanguageID = langaugeId;
            // Blocks until the window is closed, whether by OnOkClicked or any other way.
            dlg.ShowDialog();
            // In the order of the options: 0 edit, 1 copy, 2 new, 3 cancel (also when closed
            // without a choice).
            switch (dlg.MessageBoxResult) {
                // Example: if edit and copy are both checked when OK is pressed, OnOkClicked gives
                // Yes, so 0 here. Closing the window without pressing OK leaves None, which falls
                // to the default and gives 3.
                case MessageBoxResult.Yes:
                    return 0;
                case MessageBoxResult.No:
                    return 1;
                case MessageBoxResult.OK:
                    return 2;
                default:
                    return 3;
            }
        }

        /// <summary>
        /// Click handler that settles the answer. The flags are tested in priority order, so only
        /// the first true flag counts.
        /// </summary>
        private void OnOkClicked(object sender, RoutedEventArgs e) {
            // Edit (yes) answers Yes, copy (no) No, new OK; cancel, or no option, Cancel.
            MessageBoxResult = IsEditChecked ? MessageBoxResult.Yes : IsCopyChecked ? MessageBoxResult.No : IsNewChecked ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            // The result is stored before Close, so it is in place when the modal ShowDialog call
            // returns to the static method that reads it.
            Close();
        }
    }
}
