/*
 * Holds audiogram chart settings in two halves, pure-tone and speech, each with a collection of
 * per-test-type settings and one graph settings object, plus an insert-phones flag. Each property
 * only stores and returns its backing field.
 */
using System.Collections.ObjectModel;

namespace Privevex.Noah.ExternalComponents
{
    public class AudiogramChartSettingsModel : ViewModelBase
    {        
        /// <summary>
        /// Nothing in this class creates the collections or graph settings, so they stay null until
        /// a caller assigns them.
        /// </summary>
        private ObservableCollection<TestTypeSettingsModel> _pureToneTestTypeSettings;
        private ObservableCollection<TestTypeSettingsModel> _speechTestTypeSettings;
        private GraphSettingsModel _pureToneGraphSettings;
        private GraphSettingsModel _speechGraphSettings;
        /// <summary>
        /// Starts true, so a new instance reports insert phones as selected until it is set
        /// otherwise.
        /// </summary>
        private bool _isInsertPhonesSelected = true;

        public ObservableCollection<TestTypeSettingsModel> PureToneTestTypeSettings
        {
            get {return _pureToneTestTypeSettings;}
            set { _pureToneTestTypeSettings = value; }
        }

        public ObservableCollection<TestTypeSettingsModel> SpeechTestTypeSettings
        {
            get {return _speechTestTypeSettings;}
            set { _speechTestTypeSettings = value; }
        }

        public GraphSettingsModel PureToneGraphSettings
        {
            get { return _pureToneGraphSettings; }
            set { _pureToneGraphSettings = value; }
        }

        public GraphSettingsModel SpeechGraphSettings
        {
            get { return _speechGraphSettings; }
            set { _speechGraphSettings = value; }
        }

        public bool IsInsertPhonesSelected
        {
            get { return _isInsertPhonesSelected; }
            set { _isInsertPhonesSelected = value; }
        }
    }
}
