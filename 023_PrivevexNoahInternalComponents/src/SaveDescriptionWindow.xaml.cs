/*
 * Modal dialog for entering a description when saving, offering OK, Cancel and Discard as
 * commands. Each command handler sets DialogResult, which closes a window opened with ShowDialog
 * and becomes its return value: true for OK, false for Cancel and Discard. Discard also sets
 * DiscardButtonPressed, so the two false outcomes can be told apart. Description, EvaluationDate,
 * LanguageID and the button texts are dependency properties holding the dialog's data and labels.
 */
namespace Privevex.Noah.InternalComponents {
    using System;
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Input;
    using Privevex.Noah.ExternalComponents;

    /// <summary>
    /// Interaction logic for SaveDescriptionWindow.xaml
    /// </summary>
    public partial class SaveDescriptionWindow : Window {
        /// <summary>
        /// Command instances are created on first access of the matching property and then reused.
        /// </summary>
        private ICommand _cancelButtonCommand;
        private ICommand _discardButtonCommand;
        private ICommand _okCommand;

        public static readonly DependencyProperty LanguageIDProperty = DependencyProperty.Register("LanguageID", typeof(int), typeof(SaveDescriptionWindow), new PropertyMetadata(default(int)));
        /// <summary>
        /// Description defaults to null, not an empty string, until something sets it.
        /// EvaluationDate defaults to default(DateTime), the minimum DateTime value.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(SaveDescriptionWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty EvaluationDateProperty = DependencyProperty.Register("EvaluationDate", typeof(DateTime), typeof(SaveDescriptionWindow), new PropertyMetadata(default(DateTime)));
        public static readonly DependencyProperty CancelButtonTextProperty = DependencyProperty.Register("CancelButtonText", typeof(string), typeof(SaveDescriptionWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty DiscardButtonTextProperty = DependencyProperty.Register("DiscardButtonText", typeof(string), typeof(SaveDescriptionWindow), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false. Within this class it is only ever set to true, by OnDiscardCommand.
        /// </summary>
        public static readonly DependencyProperty DiscardButtonPressedProperty = DependencyProperty.Register("DiscardButtonPressed", typeof(bool), typeof(SaveDescriptionWindow), new PropertyMetadata(default(bool)));

        public SaveDescriptionWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Lazily creates the RelayCommand on the first get. Later gets return the same instance,
        /// so anything holding the command keeps a stable reference.
        /// </summary>
        public ICommand OkCommand {
            get {
                return _okCommand ?? (_okCommand = new RelayCommand<object>(OnOkCommand));
            }
        }

        public ICommand CancelCommand {
            get {
                return _cancelButtonCommand ?? (_cancelButtonCommand = new RelayCommand<object>(OnCancelCommand));
            }
        }

        public ICommand DiscardCommand {
            get {
                return _discardButtonCommand ?? (_discardButtonCommand = new RelayCommand<object>(OnDiscardCommand));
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

        public string Description {
            get {
                return (string)GetValue(DescriptionProperty);
            }
            set {
                SetValue(DescriptionProperty, value);
            }
        }

        public DateTime EvaluationDate {
            get {
                return (DateTime)GetValue(EvaluationDateProperty);
            }
            set {
                SetValue(EvaluationDateProperty, value);
            }
        }

        public string CancelButtonText {
            get {
                return (string)GetValue(CancelButtonTextProperty);
            }
            set {
                SetValue(CancelButtonTextProperty, value);
            }
        }

        public string DiscardButtonText {
            get {
                return (string)GetValue(DiscardButtonTextProperty);
            }
            set {
                SetValue(DiscardButtonTextProperty, value);
            }
        }

        /// <summary>
        /// Setting DialogResult closes the window and makes Window.ShowDialog return true, which
        /// works only while the window is shown modally. The command parameter is ignored.
        /// </summary>
        private void OnOkCommand(object obj) {
            DialogResult = true;
        }

        private void OnCancelCommand(object obj) {
            DialogResult = false;
        }

        private void OnDiscardCommand(object obj) {
            // The caller tells discard from cancel by this flag; both close without saving.
            DiscardButtonPressed = true;
            // Set after the flag, so DiscardButtonPressed is already true when ShowDialog returns
            // false.
            DialogResult = false;
        }

        public bool DiscardButtonPressed {
            get {
                return (bool)GetValue(DiscardButtonPressedProperty);
            }
            set {
                SetValue(DiscardButtonPressedProperty, value);
            }
        }
    }
}
