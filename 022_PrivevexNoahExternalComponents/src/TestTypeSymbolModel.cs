/*
 * Describes how each test type's curve is marked. Symbol pairs a curve marker with its text, and
 * TestTypeSymbolModel holds one Symbol per side together with selection and visibility flags.
 * Every property only stores into its backing field, so callers alone keep the flags consistent
 * with one another.
 */
namespace Privevex.Noah.ExternalComponents
{
    public class Symbol : ViewModelBase
    {
        private CurveMarkers _curveMarker;
        private string _text;

        public CurveMarkers CurveMarker
        {
            get { return _curveMarker; }
            set { _curveMarker = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    public class TestTypeSymbolModel : ViewModelBase
    {
        private aBasicTestType _name;
        /// <summary>
        /// Both Symbol references start as null, and because the setters store the given instance
        /// as is, one Symbol may be shared by several models.
        /// </summary>
        private Symbol _leftCurveMarker;
        private Symbol _rightCurveMarker;
        private bool _isLeftSelected;
        private bool _isRightSelected;
        private bool _areBothSelected;
        private bool _isVisible;

        public aBasicTestType Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Symbol LeftCurveMarker
        {
            get { return _leftCurveMarker; }
            set { _leftCurveMarker = value; }
        }

        public Symbol RightCurveMarker
        {
            get { return _rightCurveMarker; }
            set { _rightCurveMarker = value; }
        }

        public bool IsLeftSelected
        {
            get { return _isLeftSelected; }
            set { _isLeftSelected = value; }
        }

        public bool IsRightSelected
        {
            get { return _isRightSelected; }
            set { _isRightSelected = value; }
        }

        /// <summary>
        /// Stored as a separate flag rather than worked out from IsLeftSelected and
        /// IsRightSelected, so setting any one of the three leaves the other two unchanged.
        /// </summary>
        public bool AreBothSelected
        {
            get { return _areBothSelected; }
            set { _areBothSelected = value; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }
    }
}
