/*
 * Holds one test type's display settings in plain fields behind read/write properties, and each
 * setter only stores the value it is given. XmlSerializer writes and reads every public property
 * except the two curve symbols.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    public class TestTypeSettingsModel : ViewModelBase
    {
        private bool _isSelected;
        private aBasicTestType _basicTestType;
        private CurveMarkers _rightSymbol;
        private CurveMarkers _leftSymbol;
        private int _order;
        private string _notation;
        private bool _isVisible;

        public aBasicTestType BasicTestType
        {
            get { return _basicTestType; }
            set { _basicTestType = value; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public string Notation
        {
            get { return _notation; }
            set { _notation = value; }
        }

        /// <summary>
        /// Skipped by XmlSerializer, so after deserialization both symbols keep the new instance's
        /// field defaults until code assigns them.
        /// </summary>
        [XmlIgnore]
        public CurveMarkers RightSymbol
        {
            get { return _rightSymbol; }
            set { _rightSymbol = value; }
        }

        [XmlIgnore]
        public CurveMarkers LeftSymbol
        {
            get { return _leftSymbol; }
            set { _leftSymbol = value; }
        }

        /// <summary>
        /// A plain int: nothing here checks its range or whether two instances share the same
        /// value.
        /// </summary>
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }
    }
}
