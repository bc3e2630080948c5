/*
 * Bindable state for the speech table mode host: two language IDs, a selection flag and an untyped
 * data object. Each setter reports its change through ViewModelBase.OnPropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Privevex.Noah.ExternalComponents.Properties;


namespace Privevex.Noah.ExternalComponents
{
    public class AudiogramModuleSpeechTableModeHostViewModel : ViewModelBase
    {
        private int _languageID;
        private int _languageIDForSpeech;
        private bool _isSelected;

        private object _audiogramData;

        public int LanguageID
        {
            get
            {
                return _languageID;
            }
            set
            {
                // Notification fires only when the value really changes, so assigning the same ID
                // again raises no event.
                if (_languageID != value)
                {
                    _languageID = value;
                    // The string must match the property name exactly, or bound views are not
                    // refreshed.
                    OnPropertyChanged("LanguageID");
                }
            }
        }
        public int LanguageIDForSpeech
        {
            get
            {
                return _languageIDForSpeech;
            }
            set
            {
                if (_languageIDForSpeech != value)
                {
                    _languageIDForSpeech = value;
                    OnPropertyChanged("LanguageIDForSpeech");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public object AudiogramData
        {
            get
            {
                return _audiogramData;
            }
            set
            {
                // For object this is reference comparison, so another instance with equal content
                // still notifies, while reassigning the same instance does not.
                if (_audiogramData != value)
                {
                    _audiogramData = value;
                    OnPropertyChanged("AudiogramData");
                }
            }
        }

        /// <summary>
        /// Nothing is set here: both IDs start at 0, IsSelected at false and AudiogramData at null.
        /// </summary>
        public AudiogramModuleSpeechTableModeHostViewModel()
        {
        }
    }
}
