/*
 * Holds twelve display strings for a speech-test data view and shows a dash wherever a value is
 * null or empty. Each setter passes the new text through DefaultValue, stores it, then calls the
 * inherited OnPropertyChanged. Each getter normalizes again, so fields that were never assigned
 * also read as a dash. A language id can be supplied at construction and is kept in a field.
 */
using System;

namespace Privevex.Noah.ExternalComponents
{
    public class AudiogramModuleSpeechTestDataControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields start null. Each property's getter turns that null into "-" when it is
        /// read.
        /// </summary>
        string _value1;
        string _value2;
        string _value3;
        string _value4;
        string _value5;
        string _value6;
        string _value7;
        
        /// <summary>
        /// These fields are declared in reverse order, which has no effect because each one is
        /// reached only through its own property.
        /// </summary>
        string _value12;
        string _value11;
        string _value10;
        string _value9;
        string _value8;
        /// <summary>
        /// Set only by the int constructor. It stays 0 when the parameterless constructor is used.
        /// </summary>
        int _langaugeId;
        /// <summary>
        /// Declared with new, this event hides any PropertyChanged member inherited from
        /// ViewModelBase. Code holding a reference typed as this class subscribes here, and no code
        /// in this class raises it directly.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Maps null or "" to "-" and returns any other string unchanged, so " " (a single space)
        /// passes through as is. Applying it twice gives the same result, which is why both setters
        /// and getters can call it.
        /// </summary>
        private string DefaultValue(string value)
        {
            if (String.IsNullOrEmpty(value))
                return "-";
            else
                return value;
        }
        /// <summary>
        /// Leaves every value unset, so all twelve properties read as "-" until they are assigned.
        /// </summary>
        public AudiogramModuleSpeechTestDataControlViewModel()
        {

        }
        /// <summary>
        /// Stores the id as given; any int is accepted.
        /// </summary>
        public AudiogramModuleSpeechTestDataControlViewModel(int languageID)
        {
            this._langaugeId = languageID;
        }
        public string Value1
        {
            get
            {
                return DefaultValue(_value1);
            }
            set
            {
                // Normalizing on write means the field holds "-" rather than null after an empty
                // assignment, so the stored text matches what the getter returns.
                _value1 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value2
        {
            get
            {
                return DefaultValue(_value2);
            }
            set
            {
                _value2 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value3
        {
            get
            {
                return DefaultValue(_value3);
            }
            set
            {
                _value3 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value4
        {
            get
            {
                return DefaultValue(_value4);
            }
            set
            {
                _value4 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value5
        {
            get
            {
                return DefaultValue(_value5);
            }
            set
            {
                _value5 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value6
        {
            get
            {
                return DefaultValue(_value6);
            }
            set
            {
                _value6 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value7
        {
            get
            {
                return DefaultValue(_value7);
            }
            set
            {
                _value7 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value8
        {
            get
            {
                return DefaultValue(_value8);
            }
            set
            {
                _value8 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value9
        {
            get
            {
                return DefaultValue(_value9);
            }
            set
            {
                _value9 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value10
        {
            get
            {
                return DefaultValue(_value10);
            }
            set
            {
                _value10 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value11
        {
            get
            {
                return DefaultValue(_value11);
            }
            set
            {
                _value11 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
        public string Value12
        {
            get
            {
                return DefaultValue(_value12);
            }
            set
            {
                // Follows the same order as the other eleven setters: normalize, store, then
                // notify.
                _value12 = DefaultValue(value);
                OnPropertyChanged();
            }
        }
    }
}
