/*
 * Backs a WPF user control for editing a PrintConfig and the settings around it. Callers pass in
 * the configuration, the locale and region numbers, a data-access object, a close command, a save
 * callback and several section visibilities as dependency properties. Assigning Config through its
 * property subscribes the control to the configuration's change notifications, and any reported
 * change marks the control dirty through IsDirty. Resource text is looked up through one converter
 * shared by all instances. The chosen page-setup key decides which page sections show, by
 * comparing it with the preview dialog's configuration keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Privevex.Noah.ExternalComponents;
using Image = System.Windows.Controls.Image;

namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// Interaction logic for PrintConfigureControl.xaml
    /// </summary>
    public partial class PrintConfigureControl : UserControl, INotifyPropertyChanged
    {
        public event ControlsErrorEventHandler Error;

        /// <summary>
        /// Static, so every instance of this control shares this one converter for its text
        /// lookups.
        /// </summary>
        private static readonly InternalLocaleKeyToValueConverter staticLogger = new InternalLocaleKeyToValueConverter();

        public PrintConfigureControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any change the configuration reports leaves the control with unsaved changes.
        /// </summary>
        private void ConfigOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
        }

        
        /// <summary>
        /// Passes the resource key to the shared converter and returns its result unchanged.
        /// </summary>
        public string GetText(String ResID)
        {
            
            return staticLogger.GetText(ResID);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// No default metadata is given, so the value is null until a caller assigns one.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config", typeof(PrintConfig), typeof(PrintConfigureControl));

       

        /// <summary>
        /// Only assignments through this CLR wrapper attach the change handler; a binding or style
        /// writes the value through SetValue directly and bypasses the setter.
        /// </summary>
        public PrintConfig Config
        {
            get
            {
                return (PrintConfig)GetValue(ConfigProperty);
            }
            set
            {
                SetValue(ConfigProperty, value);
                // Each assignment adds another handler to the new value, and nothing here removes
                // the one on the previous PrintConfig, so the old object keeps notifying this
                // control. Assigning null stores null and adds no handler.
                if (Config != null)
                    Config.PropertyChanged += ConfigOnPropertyChanged;
            }
        }

        /// <summary>
        /// Defaults to 0 until a caller sets it; RegionID below follows the same pattern.
        /// </summary>
        public static readonly DependencyProperty LanguageIDProperty = DependencyProperty.Register("LanguageID", typeof(int), typeof(PrintConfigureControl), new PropertyMetadata(0));


        public int LanguageID
        {
            get { return (int)GetValue(LanguageIDProperty); }
            set { SetValue(LanguageIDProperty, value); }
        }

        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(PrintConfigureControl));

        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set
            {
                SetValue(CloseCommandProperty, value);
            }
        }

        public static readonly DependencyProperty RegionIDProperty = DependencyProperty.Register("RegionID", typeof(int), typeof(PrintConfigureControl), new PropertyMetadata(0));

        public int RegionID
        {
            get { return (int)GetValue(RegionIDProperty); }
            set { SetValue(RegionIDProperty, value); }
        }

        public static readonly DependencyProperty ManufacturerDataAccessProperty = DependencyProperty.Register("ManufacturerDataAccess", typeof(IManufacturerDataAccess), typeof(PrintConfigureControl));

        public IManufacturerDataAccess ManufacturerDataAccess
        {
            get { return (IManufacturerDataAccess)GetValue(ManufacturerDataAccessProperty); }
            set { SetValue(ManufacturerDataAccessProperty, value); }
        }

        public static readonly DependencyProperty ComponentNameProperty = DependencyProperty.Register("ComponentName", typeof(ComponentName), typeof(PrintConfigureControl));

        public ComponentName ComponentName
        {
            get { return (ComponentName)GetValue(ComponentNameProperty); } 
            set { SetValue(ComponentNameProperty, value); }
        }

        public static readonly DependencyProperty MsgBoxCaptionProperty = DependencyProperty.Register("MsgBoxCaption", typeof(string), typeof(PrintConfigureControl));

        public string MsgBoxCaption
        {
            get { return (string)GetValue(MsgBoxCaptionProperty); }
            set { SetValue(MsgBoxCaptionProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so this and the next two visibility properties default to
        /// Visibility.Visible, the enum's zero value, until a caller sets them.
        /// </summary>
        public static readonly DependencyProperty SaveAsDefaultVisibilityProperty = DependencyProperty.Register("SaveAsDefaultVisibility", typeof(Visibility), typeof(PrintConfigureControl));

        public Visibility SaveAsDefaultVisibility
        {
            get { return (Visibility)GetValue(SaveAsDefaultVisibilityProperty); }
            set { SetValue(SaveAsDefaultVisibilityProperty, value); }
        }
        public static readonly DependencyProperty SelectPageSetupVisibilityProperty = DependencyProperty.Register("SelectPageSetupVisibility", typeof(Visibility), typeof(PrintConfigureControl));

        public Visibility SelectPageSetupVisibility
        {
            get { return (Visibility)GetValue(SelectPageSetupVisibilityProperty); }
            set { SetValue(SelectPageSetupVisibilityProperty, value); }
        }
        public static readonly DependencyProperty PatientDataVisibilityProperty = DependencyProperty.Register("PatientDataVisibility", typeof(Visibility), typeof(PrintConfigureControl));

        public Visibility PatientDataVisibility
        {
            get { return (Visibility)GetValue(PatientDataVisibilityProperty); }
            set { SetValue(PatientDataVisibilityProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so any code that invokes it has to expect an unset callback.
        /// </summary>
        public static readonly DependencyProperty SaveCallbackProperty = DependencyProperty.Register("SaveCallback", typeof(Action), typeof(PrintConfigureControl), new PropertyMetadata(null));

        public Action SaveCallback
        {
            get { return (Action) GetValue(SaveCallbackProperty); }
            	set { SetValue(SaveCallbackProperty, value); }
        }

        /// <summary>
        /// Starts false; ConfigOnPropertyChanged only ever sets it to true.
        /// </summary>
        public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register("IsDirty", typeof (bool),
            typeof (PrintConfigureControl), new PropertyMetadata(false));

        

        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        private List<string> _possiblePageSetups;

        /// <summary>
        /// Returns the stored list reference itself rather than a copy, so callers that modify it
        /// change the control's own list.
        /// </summary>
        public List<string> PossiblePageSetups
        {
            get { return _possiblePageSetups; }
        }

        private string _selectedPageSetup;

        /// <summary>
        /// The setter raises no change notification, so bindings on FirstPageVisibility and
        /// AdditionalPagesVisibility pick up a new value only when they are read again.
        /// </summary>
        public string SelectedPageSetup
        {
            get { return _selectedPageSetup; }
            set { _selectedPageSetup = value; }
        }
        public void CloseControl()
        {
            
        }
        /// <summary>
        /// The first-page section shows for the first-page key or the all-pages key. For example,
        /// the all-pages key gives Visible here and in AdditionalPagesVisibility, while null or an
        /// unmatched key gives Collapsed in both.
        /// </summary>
        public Visibility FirstPageVisibility
        {
            get
            {
                return _selectedPageSetup == Noah.Print.ShowPreviewDialog.firstPageConfigKey ||
                       _selectedPageSetup == Noah.Print.ShowPreviewDialog.allPagesConfigKey ? Visibility.Visible : Visibility.Collapsed;
            }

        }
        /// <summary>
        /// The additional-pages section shows for the additional-pages key or the all-pages key.
        /// With the first-page key it stays Collapsed, and only the first-page section shows.
        /// </summary>
        public Visibility AdditionalPagesVisibility
        {
            get
            {
                return _selectedPageSetup == Noah.Print.ShowPreviewDialog.additionalPagesConfigKey ||
                       _selectedPageSetup == Noah.Print.ShowPreviewDialog.allPagesConfigKey ? Visibility.Visible : Visibility.Collapsed;
            }

        }
    }
}
