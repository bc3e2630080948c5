/*
 * Holds the module's view state as settable properties on a ViewModelBase subclass: which view is
 * selected, layout spans and sizes, the checked state of several toggle buttons, the discard
 * button caption and the audiometric menu items. Each property wraps a private field, and its
 * setter only writes that field, with no validation, clamping or side effect, so any value is
 * stored as given. Nothing here links properties together; keeping values such as
 * SecondChartCollapsed and SelectedView consistent is left to whoever sets them.
 */
namespace Privevex.Velnelin.ExternalComponents
{
    public class ViewProperties: ViewModelBase
    {
        private ViewType _selectedView;
        /// <summary>
        /// Until it is set, this holds default(ViewType), the enum's zero value.
        /// </summary>
        public ViewType SelectedView
        {
            get { return _selectedView; }
            set
            {
                _selectedView = value;
            }
        }

        private int _singleViewColumnSpan;
        /// <summary>
        /// Any int is stored, including zero or a negative number.
        /// </summary>
        public int SingleViewColumnSpan
        {

            get { return _singleViewColumnSpan;}
            set
            {
                _singleViewColumnSpan = value;
            }
        }

        private bool _secondChartCollapsed;
        /// <summary>
        /// This and the other bool properties start out false until set.
        /// </summary>
        public bool SecondChartCollapsed
        {
            get { return _secondChartCollapsed;}
            set
            {
                _secondChartCollapsed = value;
            }
        }

        private bool _isCheckedSettingsButton;
        public bool IsCheckedSettingsButton
        {
            get { return _isCheckedSettingsButton; }
            set
            {
                _isCheckedSettingsButton = value;
            }
        }

        private bool _isActionReadOnly;
        public bool IsActionReadOnly
        {
            get { return _isActionReadOnly; }
            set
            {
                _isActionReadOnly = value;
            }
        }

        private bool _isCheckedAboutAudiogramButton;
        public bool IsCheckedAboutAudiogramButton
        {
            get { return _isCheckedAboutAudiogramButton;}
            set
            {
                _isCheckedAboutAudiogramButton = value;
            }
        }


        private bool _isDeleteActionEnabled;
        public bool IsDeleteActionEnabled
        {
            get { return _isDeleteActionEnabled; }
            set
            {
                _isDeleteActionEnabled = value;
            }
        }

        private bool _isCheckedChartSettingsButton;
        public bool IsCheckedChartSettingsButton
        {
            get { return _isCheckedChartSettingsButton; }
            set
            {
                _isCheckedChartSettingsButton = value;
            }
        }

        private string _discardButtonText;

        /// <summary>
        /// The caption stays null until set, because nothing here supplies a default text.
        /// </summary>
        public string DiscardButtonText
        {
            get { return _discardButtonText;  }
            set
            {
                _discardButtonText = value;
            }
        }

        private double _modulePrefWidth;
        /// <summary>
        /// This starts at 0.0, like ModulePrefHeight, so a preferred size exists only once a caller
        /// sets both values.
        /// </summary>
        public double ModulePrefWidth
        {
            get { return _modulePrefWidth;  }
            set
            {
                _modulePrefWidth = value;
            }
        }

        private double _modulePrefHeight;
        public double ModulePrefHeight
        {
            get { return _modulePrefHeight; }
            set
            {
                _modulePrefHeight = value;
            }
        }

        private bool _isModulePrefChecked;
        public bool IsModulePrefChecked
        {
            get { return _isModulePrefChecked; }
            set
            {
                _isModulePrefChecked = value;
            }
        }

        /// <summary>
        /// Items of the audiometric menu; their fonts are re-applied when unsaved data changes.
        /// </summary>
        private System.Collections.IEnumerable _audiometricMenuData;
        /// <summary>
        /// Because the type is non-generic IEnumerable, any collection can be assigned, and the
        /// setter keeps the same reference it receives.
        /// </summary>
        public System.Collections.IEnumerable AudiometricMenuData
        {
            get { return _audiometricMenuData; }
            set
            {
                _audiometricMenuData = value;
            }
        }

        private bool _isPrintPrefChecked;
        /// <summary>
        /// This is independent of IsModulePrefChecked, and nothing here keeps the two exclusive.
        /// </summary>
        public bool IsPrintPrefChecked
        {
            get { return _isPrintPrefChecked; }
            set
            {
                _isPrintPrefChecked = value;
            }
        }


    }
}
