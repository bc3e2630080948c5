/*
 * Stores the options for one audiogram graph as plain get/set properties, with no checks and no
 * link between them. The properties fall into two groups. Numeric and enum values such as
 * MaxXValue, YStepValue, XAxisRange, ScoreSnapValue, XAxisLocation and SpeechMode are written by
 * XmlSerializer. Boolean selection flags marked XmlIgnore are skipped by it. After an XML round
 * trip the values survive but the flags are not restored from the XML, so any code that needs the
 * flags has to derive them from the values.
 */
using System.Xml.Serialization;
using Privevex.Noah.ExternalComponents;

namespace Privevex.Noah.ExternalComponents
{
    public class GraphSettingsModel : ViewModelBase
    {
        /// <summary>
        /// The selection flags pair up by name with a value field. Nothing in this class keeps a
        /// flag consistent with its value, or the two flags of a pair consistent with each other,
        /// so both flags of a pair can be true at once.
        /// </summary>
        private bool _isSelectedMaxXValue8khz;
        private bool _isSelectedMaxXValue16khz;
        private bool _isSelectedMaxYValue120;
        private bool _isSelectedMaxYValue130;
        private bool _xAxisLocationTop;
        private bool _xAxisLocationBottom;
        private bool _showToneXYLabels;
        private bool _isSelectedYStepValueEvery5db;
        private bool _isSelectedYStepValueEvery10db;
        /// <summary>
        /// Numeric fields default to 0, and a zero or negative value is stored as is because the
        /// setters do no range check.
        /// </summary>
        private int _maxXValue;
        private int _maxYValue;
        /// <summary>
        /// The enum type is nested in AudiogramChartControl, and its default is that enum's zero
        /// value.
        /// </summary>
        private AudiogramChartControl.XAxisLocation _xAxisLocation;
        private int _yStepValue;
        private int _xAxisRange;
        /// <summary>
        /// This is a double, unlike the int settings, so fractional values are kept.
        /// </summary>
        private double _scoreSnapValue;
        private bool _isSelectedXAxisRangeValue120;
        private bool _isSelectedXAxisRangeValue130;
        private bool _isSelectedScoreSnapValueEvery5Percent;
        private bool _isSelectedScoreSnapValueEvery3By10Percent;
        private bool _isGraphMode;
        private bool _isTableMode;
        private SpeechVisibilityMode _speechMode;

        public int MaxXValue
        {
            get { return _maxXValue; }
            set { _maxXValue = value; }
        }

        public int MaxYValue
        {
            get { return _maxYValue; }
            set { _maxYValue =  value; }
        }

        public AudiogramChartControl.XAxisLocation XAxisLocation
        {
            get { return _xAxisLocation; }
            set { _xAxisLocation = value; }
        }

        public int YStepValue
        {
            get { return _yStepValue; }
            set { _yStepValue = value; }
        }

        /// <summary>
        /// XmlIgnore keeps this flag out of serialized settings; only MaxXValue above is written.
        /// </summary>
        [XmlIgnore]
        public bool IsSelectedMaxXValue8khz
        {
            get { return _isSelectedMaxXValue8khz; }
            set { _isSelectedMaxXValue8khz = value; }
        }

        [XmlIgnore]
        public bool IsSelectedMaxXValue16khz
        {
            get { return _isSelectedMaxXValue16khz; }
            set { _isSelectedMaxXValue16khz =  value; }
        }

        [XmlIgnore]
        public bool IsSelectedMaxYValue120
        {
            get { return _isSelectedMaxYValue120; }
            set { _isSelectedMaxYValue120 =  value; }
        }

        [XmlIgnore]
        public bool IsSelectedMaxYValue130
        {
            get { return _isSelectedMaxYValue130; }
            set { _isSelectedMaxYValue130 = value; }
        }

        /// <summary>
        /// The location is serialized through XAxisLocation; these two bools are ignored and are
        /// not derived from it here.
        /// </summary>
        [XmlIgnore]
        public bool XAxisLocationTop
        {
            get { return _xAxisLocationTop; }
            set { _xAxisLocationTop = value; }
        }

        [XmlIgnore]
        public bool XAxisLocationBottom
        {
            get { return _xAxisLocationBottom; }
            set { _xAxisLocationBottom = value; }
        }

        [XmlIgnore]
        public bool IsSelectedYStepValueEvery5db
        {
            get { return _isSelectedYStepValueEvery5db; }
            set { _isSelectedYStepValueEvery5db = value; }
        }

        [XmlIgnore]
        public bool IsSelectedYStepValueEvery10db
        {
            get { return _isSelectedYStepValueEvery10db; }
            set { _isSelectedYStepValueEvery10db = value; }
        }

        /// <summary>
        /// SpeechMode is serialized, while IsTableMode and IsGraphMode below are ignored and are
        /// set separately.
        /// </summary>
        public SpeechVisibilityMode SpeechMode
        {
            get { return _speechMode; }
            set { _speechMode = value; }
        }

        [XmlIgnore]
        public bool IsTableMode
        {
            get { return _isTableMode; }
            set { _isTableMode = value; }
        }

        [XmlIgnore]
        public bool IsGraphMode
        {
            get { return _isGraphMode; }
            set { _isGraphMode = value; }
        }

        public int XAxisRange
        {
            get { return _xAxisRange; }
            set { _xAxisRange = value; }
        }

        public double ScoreSnapValue
        {
            get { return _scoreSnapValue; }
            set { _scoreSnapValue = value; }
        }

        [XmlIgnore]
        public bool IsSelectedXAxisRangeValue120
        {
            get { return _isSelectedXAxisRangeValue120; }
            set { _isSelectedXAxisRangeValue120 = value; }
        }

        [XmlIgnore]
        public bool IsSelectedXAxisRangeValue130
        {
            get { return _isSelectedXAxisRangeValue130; }
            set { _isSelectedXAxisRangeValue130 = value; }
        }

        [XmlIgnore]
        public bool IsSelectedScoreSnapValueEvery5Percent
        {
            get { return _isSelectedScoreSnapValueEvery5Percent; }
            set { _isSelectedScoreSnapValueEvery5Percent = value; }
        }

        [XmlIgnore]
        public bool IsSelectedScoreSnapValueEvery3By10Percent
        {
            get { return _isSelectedScoreSnapValueEvery3By10Percent; }
            set { _isSelectedScoreSnapValueEvery3By10Percent = value; }
        }

        /// <summary>
        /// Unlike the other bools, this one has no XmlIgnore, so it is written with the settings.
        /// </summary>
        public bool ShowToneXYLabels
        {
            get { return _showToneXYLabels; }
            set { _showToneXYLabels = value; }
        }
    }
}
