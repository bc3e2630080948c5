/*
 * Holds application-wide view state in one lazily created instance: the user and selected patient,
 * the action list, test type lists, selection flags for pure-tone and speech views, the active
 * test types and ears, and the header and data type choices. Callers reach it through Instance,
 * which creates it under a lock on first use. The constructor sets every selection flag to true
 * and both active test types to btNone, which also fills both measurement texts. Some setters
 * raise PropertyChanged only on change, some on every assignment and some not at all. The instance
 * listens to its own IsDataUnsaved notifications to reapply the menu fonts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Privevex.Noah.ClinicalPlatformService.V200;
using System.Xml.Serialization;

using System.Resources;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows;
using Privevex.Noah.DataManageService.V231;


namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Sealed with a private constructor, so Instance is the only way to get one.
    /// </summary>
    public sealed class SharedViewModel : AudiogramControlsConfigViewModel
    {
        /// <summary>
        /// volatile ensures that a thread reading a non-null reference also sees a fully
        /// constructed object, which the lock-free first check in Instance relies on.
        /// </summary>
        private static volatile SharedViewModel _instance;
        /// <summary>
        /// Lock object that guards the creation of _instance.
        /// </summary>
        private static object syncRoot = new Object();

        /// <summary>
        /// Static, unlike the other backing fields, so SelectedAction belongs to the type rather
        /// than to the instance.
        /// </summary>
        private static NoahActionModel _selectedAction;

        #region localMembers
        private NoahActionModel _shadowAction;
        private NoahActionModel _speechShadowAction;

        /// <summary>
        /// Backing field of IsDataUnsaved; each notification of that property runs
        /// localOnPropertyChanged.
        /// </summary>
        private bool _isDataUnsaved;

        /// <summary>
        /// Selection flags in pure-tone and speech pairs; the unmeasurable flag exists only for
        /// pure tone.
        /// </summary>
        private bool _isBinauralSelectedForPureTone;
        private bool _isBinauralSelectedForSpeech;

        private bool _isMaskingSelectedForPureTone;
        private bool _isMaskingSelectedForSpeech;

        private bool _isNoResponseSelectedForPureTone;
        private bool _isNoResponseSelectedForSpeech;

        private bool _isUnmeasurableSelectedForPureTone;

        /// <summary>
        /// Set only through their properties, which also rewrite the matching measurement text.
        /// </summary>
        private aBasicTestType _activeBasicTestTypeForPureTone;
        private aBasicTestType _activeBasicTestTypeForSpeech;
        private Ear _activePureToneEar;
        private Ear _activeSpeechEar;
        private ToneUnderlayTemplateType _toneUnderlayTemplate;
        private SpeechUnderlayTemplateType _speechUnderlayTemplate;

        private List<SimpleTestType> _testTypes;
        private List<ComplexTestType> _complexTestTypes;
        private ViewProperties _viewProperties;
        private int _regionCode;
        private int _languageID;
        private TMeasCond _speechMeasurementCondition;

        /// <summary>
        /// Header and data type choices; their properties store values without raising
        /// PropertyChanged.
        /// </summary>
        private TestDataTypeEnum _leftHeader;
        private TestDataTypeEnum _rightHeader;
        private TestDataTypeEnum _testDataType1Right;
        private TestDataTypeEnum _testDataType2Right;
        private TestDataTypeEnum _testDataType1Left;
        private TestDataTypeEnum _testDataType2Left;
        private TestDataTypeEnum _testDataType3Right;
        private TestDataTypeEnum _testDataType3Left;
        private string _userName;
        private string _lastName;
        private string _firstName;
        private string _title;
        private string _activeMeasurementText;
        private DateTime _dateOfBirth;
        private GenderEnum _gender;
        private string _pin;
        private NoahPatientModel _selectedPatient;
        private ObservableCollection<NoahActionModel> _actions;
        private string _activeMeasurementSpeechText;
        #endregion localMembers

        #region Konstruktoren

        /// <summary>
        /// Konstruktor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private SharedViewModel()
        {
            // Starts with empty Actions and ComplexTestTypes; TestTypes stays null until a caller
            // sets it.
            Actions = new ObservableCollection<NoahActionModel>();

            ComplexTestTypes = new List<ComplexTestType>();
            // Every selection kind starts selected for both pure tone and speech. Each assignment
            // goes through its setter and raises PropertyChanged, but nothing is subscribed yet,
            // because the object is not published and its own handler is attached last.
            IsBinauralSelectedForPureTone = true;
            IsBinauralSelectedForSpeech = true;

            IsMaskingSelectedForPureTone = true;
            IsMaskingSelectedForSpeech = true;

            IsNoResponseSelectedForPureTone = true;
            IsNoResponseSelectedForSpeech = true;

            IsUnmeasurableSelectedForPureTone = true;

            // btNone has no case in GetLocalizedDescription and falls to the default, so both
            // measurement texts start as "No associated Test Type".
            ActiveBasicTestTypeForSpeech = aBasicTestType.btNone;
            ActiveBasicTestTypeForPureTone = aBasicTestType.btNone;
            // Subscribes to its own PropertyChanged so that an IsDataUnsaved notification
            // reapplies the menu fonts. The IsDataUnsaved setter raises that event on every
            // assignment.
            this.PropertyChanged += localOnPropertyChanged;
        }
        #endregion

        #region Properties

		/// <summary>
		/// This property and the patient fields below raise PropertyChanged only when the value
		/// differs, so assigning the same value is silent.
		/// </summary>
		public string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _userName;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("UserName"));
                }
            }
        }

		/// <summary>
		/// Only the patient object is kept. LastName, FirstName, Title, DateOfBirth, Gender and PIN
		/// are separate properties that callers set themselves.
		/// </summary>
		public NoahPatientModel SelectedPatient
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _selectedPatient;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_selectedPatient != value)
                {
                    _selectedPatient = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("SelectedPatient"));
                }
            }
        }

		public string LastName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _lastName;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("LastName"));
                }
            }
        }

		public string FirstName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _firstName;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("FirstName"));
                }
            }
        }

		public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _title;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Title"));
                }
            }
        }

        /// <summary>
        /// Das aktuelle Geburtsdatum
        /// </summary>
		public DateTime DateOfBirth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _dateOfBirth;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // DateTime equality compares ticks only, so two dates that differ only in Kind
                // count as equal and raise nothing.
                if (_dateOfBirth != value)
                {
                    _dateOfBirth = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("DateOfBirth"));
                }
            }
        }

        /// <summary>
        /// Das aktuelle Geschlecht
        /// </summary>
		public GenderEnum Gender
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _gender;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Gender"));
                }
            }
        }

		public string PIN
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _pin;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_pin != value)
                {
                    _pin = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("PIN"));
                }
            }
        }

		/// <summary>
		/// localOnPropertyChanged reads AudiometricMenuData from this object. Replacing it raises
		/// ViewProperties, which that handler ignores, so the fonts are reapplied only at the next
		/// IsDataUnsaved notification.
		/// </summary>
		public ViewProperties ViewProperties
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _viewProperties;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_viewProperties != value)
                {
                    _viewProperties = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ViewProperties"));
                }
            }
        }

        /// <summary>
        /// Gibt an, ob im TableView ungespeicherte Änderungen vorhanden sind
        /// </summary>
		public bool IsDataUnsaved
        {
            // The setter notifies bindings on every assignment, so views bound to it are refreshed.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _isDataUnsaved;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isDataUnsaved = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsDataUnsaved"));
            }
        }

		/// <summary>
		/// Notifies only when a different list is assigned. Adding items to the current list raises
		/// nothing, because List&lt;T&gt; has no change events.
		/// </summary>
		public List<ComplexTestType> ComplexTestTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _complexTestTypes;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_complexTestTypes != value)
                {
                    _complexTestTypes = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ComplexTestTypes"));
                }
            }
        }

		/// <summary>
		/// Null until set; as with ComplexTestTypes, changes inside the list raise nothing.
		/// </summary>
		public List<SimpleTestType> TestTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _testTypes;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_testTypes != value)
                {
                    _testTypes = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("TestTypes"));
                }
            }
        }

		/// <summary>
		/// Raises on every assignment, even of the same collection; changes to the items are
		/// reported by the ObservableCollection itself.
		/// </summary>
		public ObservableCollection<NoahActionModel> Actions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _actions; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _actions = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("Actions"));
            }
        }
        #endregion Properties

        /// <summary>
        /// If _viewProperties is not set when an IsDataUnsaved notification arrives, the menu
        /// fonts are not reapplied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void localOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Reacts only to IsDataUnsaved, so every other notification from this object passes
            // through without effect.
            if (args.PropertyName == "IsDataUnsaved")
            {
                // Passes the menu data held at this moment; a later change to it waits for the
                // next IsDataUnsaved notification.
                if (_viewProperties?.AudiometricMenuData != null)
                    ApplyFontFamiliesToAudiometricMenuItems(_viewProperties.AudiometricMenuData);
            }
        }

        #region staticPropertes

		/// <summary>
		/// Reads and writes the static _selectedAction and raises no PropertyChanged, so bound
		/// views see a new action only when they read it again.
		/// </summary>
		public NoahActionModel SelectedAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _selectedAction;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_selectedAction != value)
                {
                    _selectedAction = value;
                }
            }
        }

		/// <summary>
		/// Stored with no change check and no notification, like SpeechMeasurementCondition,
		/// ActivePureToneEar, RegionCode, LanguageID and the header and data type properties below.
		/// </summary>
		public NoahActionModel ShadowAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _shadowAction;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _shadowAction = value;
            }
        }

        public TMeasCond SpeechMeasurementCondition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _speechMeasurementCondition;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _speechMeasurementCondition = value;
            }
        }

		/// <summary>
		/// Double-checked locking: the outer check skips the lock once the instance exists, and the
		/// inner check stops a thread that waited on the lock from creating a second instance.
		/// </summary>
		public static SharedViewModel Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                            _instance = new SharedViewModel();
                    }
                }
                return _instance;
            }
        }

		/// <summary>
		/// Raises PropertyChanged on every assignment, even when the template is unchanged;
		/// SpeechUnderlayTemplate does the same.
		/// </summary>
		public ToneUnderlayTemplateType  ToneUnderlayTemplate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _toneUnderlayTemplate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _toneUnderlayTemplate = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ToneUnderlayTemplate"));
            }
        }

		public SpeechUnderlayTemplateType SpeechUnderlayTemplate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _speechUnderlayTemplate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _speechUnderlayTemplate = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("SpeechUnderlayTemplate"));

            }
        }

        
		/// <summary>
		/// Unlike ActiveSpeechEar, an assignment here raises no notification.
		/// </summary>
		public Ear ActivePureToneEar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _activePureToneEar;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _activePureToneEar = value;
            }
        }

		public Ear ActiveSpeechEar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _activeSpeechEar;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _activeSpeechEar = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ActiveSpeechEar"));
            }
        }


		/// <summary>
		/// Raises nothing under its own name; bindings learn of the change through
		/// ActiveMeasurementText, which is set from GetLocalizedDescription, e.g. btBC gives "Bone
		/// conduction".
		/// </summary>
		public aBasicTestType ActiveBasicTestTypeForPureTone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _activeBasicTestTypeForPureTone;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _activeBasicTestTypeForPureTone = value;
                ActiveMeasurementText = GetLocalizedDescription(value);
            }
        }

		/// <summary>
		/// Speech counterpart: it rewrites only ActiveMeasurementSpeechText, so btAC shows "Air
		/// conduction" there and the pure-tone text stays as it was.
		/// </summary>
		public aBasicTestType ActiveBasicTestTypeForSpeech
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _activeBasicTestTypeForSpeech;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _activeBasicTestTypeForSpeech = value;
                ActiveMeasurementSpeechText = GetLocalizedDescription(value);
            }
        }

        /// <summary>
        /// Gibt an, ob Binaural ausgewählt ist
        /// </summary>
		public bool IsBinauralSelectedForPureTone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isBinauralSelectedForPureTone;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isBinauralSelectedForPureTone = value;
                // The event carries the name IsBinauralSelectedForPureToneAndSpeech rather than
                // this property's own name. The speech setter uses the same name, so listeners
                // must watch it to learn of a change in either flag.
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsBinauralSelectedForPureToneAndSpeech"));
            }
        }

        /// <summary>
        /// Gibt an, ob Binaural ausgewählt ist
        /// </summary>
		public bool IsBinauralSelectedForSpeech
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isBinauralSelectedForSpeech;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isBinauralSelectedForSpeech = value;
                // Same combined name as the pure-tone binaural setter.
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsBinauralSelectedForPureToneAndSpeech"));
            }
        }

        /// <summary>
        /// Specifies if Masking is selected
        /// </summary>
		public bool IsMaskingSelectedForPureTone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isMaskingSelectedForPureTone;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isMaskingSelectedForPureTone = value;
                // The pure-tone masking flag reports under its own name, while the speech masking
                // setter below uses IsMaskingSelectedForPureToneAndSpeech.
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsMaskingSelectedForPureTone"));
            }
        }

        /// <summary>
        /// Specifies if Masking is selected
        /// </summary>
		public bool IsMaskingSelectedForSpeech
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isMaskingSelectedForSpeech;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isMaskingSelectedForSpeech = value;
                // Reports under the combined name, not IsMaskingSelectedForSpeech.
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsMaskingSelectedForPureToneAndSpeech"));
            }
        }

        /// <summary>
        /// Specifies if No response is selected
        /// </summary>
		public bool IsNoResponseSelectedForPureTone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isNoResponseSelectedForPureTone;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isNoResponseSelectedForPureTone = value;
                // The no-response and unmeasurable flags report under their own names on every
                // assignment.
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsNoResponseSelectedForPureTone"));
            }
        }

        /// <summary>
        /// Specifies if Noresponse is selected
        /// </summary>
		public bool IsNoResponseSelectedForSpeech
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isNoResponseSelectedForSpeech;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isNoResponseSelectedForSpeech = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsNoResponseSelectedForSpeech"));
            }
        }

        /// <summary>
        /// Specifies if Unmeasurable is selected
        /// </summary>
		public bool IsUnmeasurableSelectedForPureTone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _isUnmeasurableSelectedForPureTone;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isUnmeasurableSelectedForPureTone = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("IsUnmeasurableSelectedForPureTone"));
            }
        }

        /// <summary>
        /// Gibt den Testtyp als lokalisierten string an
        /// </summary>
		public string ActiveMeasurementText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _activeMeasurementText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Also set by the ActiveBasicTestTypeForPureTone setter, so a direct assignment is
                // replaced at the next test type change.
                _activeMeasurementText = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ActiveMeasurementText"));
            }
        }


        /// <summary>
        /// Gibt den Testtyp als lokalisierten string an
        /// </summary>
		public string ActiveMeasurementSpeechText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _activeMeasurementSpeechText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Also set by the ActiveBasicTestTypeForSpeech setter, which replaces any direct
                // assignment at the next speech test type change.
                _activeMeasurementSpeechText = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("ActiveMeasurementSpeechText"));
            }
        }
		public int RegionCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _regionCode;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _regionCode = value;
            }
        }

		public int LanguageID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _languageID;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _languageID = value;
            }
        }


		public TestDataTypeEnum LeftHeader
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _leftHeader;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _leftHeader = value;
            }
        }

		public TestDataTypeEnum RightHeader
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _rightHeader;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _rightHeader = value;
            }
        }


		/// <summary>
		/// There are three data type slots per ear, each a plain stored value; no code ties them to
		/// LeftHeader or RightHeader.
		/// </summary>
		public TestDataTypeEnum TestDataType1Right
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _testDataType1Right;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _testDataType1Right = value;
            }
        }



		public TestDataTypeEnum TestDataType2Right
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _testDataType2Right;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _testDataType2Right = value;
            }
        }

		public TestDataTypeEnum TestDataType3Right
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _testDataType3Right;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _testDataType3Right = value;
            }
        }

		public TestDataTypeEnum TestDataType1Left
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _testDataType1Left;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _testDataType1Left = value;
            }
        }

		public TestDataTypeEnum TestDataType2Left
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _testDataType2Left;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _testDataType2Left = value;
            }
        }

		public TestDataTypeEnum TestDataType3Left
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _testDataType3Left;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _testDataType3Left = value;
            }
        }

        #endregion

        /// <summary>
        /// Gibt den lokalisierten Namen des angegebenen Tesytps zurück
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLocalizedDescription(aBasicTestType activeBasicTestType)
        {
            // Returns fixed English texts per test type, with no resource lookup. btUDI maps to an
            // empty string, and any type without a case, btNone included, gets "No associated Test
            // Type".
            switch (activeBasicTestType)
            {
                case aBasicTestType.btAC:
                    return "Air conduction";


                case aBasicTestType.btAN:
                    return "Air conduction with narrow band";


                case aBasicTestType.btBC:
                    return "Bone conduction";


                case aBasicTestType.btDF:
                    return "Down fast";

                case aBasicTestType.btDM:
                    return "Down middle";


                case aBasicTestType.btUF:
                    return "Up fast";


                case aBasicTestType.btUM:
                    return "Up middle";


                case aBasicTestType.btUN:
                    return "Up with narrow band";


                case aBasicTestType.btMLB:
                    return "Modified Short Increment Sensitivity test";


                // The empty string leaves the measurement text blank while this type is active.
                case aBasicTestType.btUDI:
                    return "";


                case aBasicTestType.btTXT:
                    return "Guided";


                default:
                    return "No associated Test Type";
            }

        }
    }
}
