/*
 * Turns one ear's pure-tone thresholds into display texts for thirteen fixed frequencies, from 125
 * Hz to 16 kHz, and turns entered texts back into tone points. The constructor picks a threshold
 * collection from the session by ear and masking. Each ValueNNN getter reads its slot of that
 * collection and formats it, and returns its backing field when reading fails, for example when no
 * collection was picked. SetAudiogramModuleTestDataControlViewModel fills those backing fields
 * from a collection. The two export methods find the frequency properties by reflection, take
 * levels from _StatusList and statuses from the displayed texts, and ValidateValue checks a typed
 * level against AudiogramWrapperValuesValidator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.ExternalComponents.TestDataControl.Helper;
using Privevex.Noah.ExternalComponents.TestDataControl;
using System.Globalization;
using System.ComponentModel;
using System.Resources;
using System.Reflection;
using System.Runtime.CompilerServices;
using Privevex.Noah.ClinicalPlatformService.V200;
using System.Linq.Expressions;
using System.Windows.Media.Effects;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Each instance serves one ear and one masking condition. Frequency slots are fixed by index,
    /// 0 for 125 Hz up to 12 for 16 kHz, so the threshold collection needs at least 13 points in
    /// that order; with a shorter collection the higher getters fail and return their backing
    /// fields.
    /// </summary>
    public class AudiogramModuleTestDataControlViewModel : ViewModelBase
    {

        /// <summary>
        /// Text shown for a frequency that was not tested; FormatValue produces it, and
        /// GetPointStatus maps it back to DidNotTest.
        /// </summary>
        string NoMeasure = "-";
        string _Value125;
        string _Value250;
        string _Value500;
        string _Value750;
        string _Value1000;
        string _Value1500;
        string _Value2000;
        string _Value3000;
        string _Value4000;
        string _Value6000;
        string _Value8000;
        public string _ValueType;
        string _Value12000;
        string _Value16000;

        /// <summary>
        /// Texts for no response and not measurable. GetPointStatus and FormatValue translate
        /// between these texts and TPointStatus in both directions, so changing one text changes
        /// both.
        /// </summary>
        string localNR = "NR";
        string localUNM = "UNM";

        public ComplexTestType _complexTestType;
        public int _languageID;
        Masking _measCond;
        TestDataTypeEnum _testDataType;
        bool IsMaskData;
        /// <summary>
        /// Entries of property name, status and entered text, such as ("Value500", Normal, "40").
        /// AddStatusToList keeps at most one entry per name, and GetValueFromStatusList parses the
        /// level back out of the text.
        /// </summary>
        List<Tuple<string, TPointStatus, string>> _StatusList;

        /// <summary>
        /// Property names such as "Value1000" whose getters return "-" whatever the thresholds
        /// hold, and which both export methods skip.
        /// </summary>
        List<string> PropertiesMakedAsZero;

        /// <summary>
        /// Thresholds of the ear and condition chosen at construction; null when there are none.
        /// </summary>
        NoahObservableCollectionEx<TTonePoint> _ttoneThr;

        /// <summary>
        /// Threshold handed on for storage; slot 0 holds the level last converted.
        /// </summary>
        public double[] HIDQ_ThrObj = new double[1];

        /// <summary>
        /// Texts of a not measured and a no-response entry, for the static ValidateValue.
        /// </summary>
        static readonly string NoMeasurement = "-";
        static readonly string NoResponseMeasurement = "NR";

		/// <summary>
		/// Leaves _ttoneThr null, so every frequency getter throws on its first read of the
		/// collection and returns its backing field; values then come only from the setters or from
		/// SetAudiogramModuleTestDataControlViewModel.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AudiogramModuleTestDataControlViewModel()
        {
            _StatusList = GetNewStatusList();
            PropertiesMakedAsZero = new List<string>();
        }

		/// <summary>
		/// Picks the threshold collection for the given ear and masking and stores the test data
		/// type, language and complex test type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AudiogramModuleTestDataControlViewModel(TAudioSession200 tSession200, Masking measCond, TestDataTypeEnum testDataType, ComplexTestType complexTestType, Ear ear, int languageid)
            : base()
        {
            _ttoneThr = null;
            // Only the first audio measurement is read, so the session must hold at least one; a
            // null TonePointsHL keeps _ttoneThr null.
            if (tSession200.AudioMeasurements[0].TonePointsHL != null)
            {
                // The ear is matched by its ToString text "Left" or "Right". A null ear, any other
                // text or any other masking value matches none of the four branches and leaves
                // _ttoneThr null.
                if (ear != null && ear.ToString() == "Left" && measCond == Masking.Unmasked)
                    _ttoneThr = tSession200.AudioMeasurements[0].TonePointsHL.TLeft.ThreshNoMask;
                else if (ear != null && ear.ToString() == "Left" && measCond == Masking.Masked)
                    _ttoneThr = tSession200.AudioMeasurements[0].TonePointsHL.TLeft.ThreshMask;
                else if (ear != null && ear.ToString() == "Right" && measCond == Masking.Unmasked)
                    _ttoneThr = tSession200.AudioMeasurements[0].TonePointsHL.TRight.ThreshNoMask;
                else if (ear != null && ear.ToString() == "Right" && measCond == Masking.Masked)
                    _ttoneThr = tSession200.AudioMeasurements[0].TonePointsHL.TRight.ThreshMask;
            }
            // The getters and both export methods use these lists without null checks, so both
            // constructors must create them.
            _StatusList = GetNewStatusList();
            PropertiesMakedAsZero = new List<string>();

            // Assigned through the property; Value125 and the export methods choose their
            // UnitConverter from it.
            TestDataType = testDataType;
            _complexTestType = complexTestType;
            _languageID = languageid;
            _measCond = measCond;

        }

		/// <summary>
		/// Copies a threshold collection into the backing fields, index 0 for 125 Hz through 12 for
		/// 16 kHz. Each setter raises PropertyChanged only for a value that differs, so repeating
		/// the call with the same data raises nothing. Only StimuliData is handled; any other type,
		/// or a null collection, changes nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetAudiogramModuleTestDataControlViewModel(NoahObservableCollectionEx<TTonePoint> ttoneThr, AudiogramTestDataTypeIntern audiogramTestDataType)
        {
            if (ttoneThr == null)
                return;

            switch(audiogramTestDataType)
            {
                case AudiogramTestDataTypeIntern.StimuliData:
                     // Intensity1 is written in the current culture without unit conversion, then
                     // FormatValue replaces it as the status requires: NoResponse gives "NR"
                     // whatever the level, and DidNotTest with level -32768 gives "-".
                     Value125 = FormatValue(ttoneThr[0].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[0].Status);
                     Value250 = FormatValue(ttoneThr[1].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[1].Status);
                     Value500 = FormatValue(ttoneThr[2].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[2].Status);
                     Value750 = FormatValue(ttoneThr[3].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[3].Status);
                     Value1000 = FormatValue(ttoneThr[4].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[4].Status);
                     Value1500 = FormatValue(ttoneThr[5].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[5].Status);
                     Value2000 = FormatValue(ttoneThr[6].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[6].Status);
                     Value3000 = FormatValue(ttoneThr[7].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[7].Status);
                     Value4000 = FormatValue(ttoneThr[8].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[8].Status);
                     Value6000 = FormatValue(ttoneThr[9].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[9].Status);
                     Value8000 = FormatValue(ttoneThr[10].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[10].Status);
                     Value12000 = FormatValue(ttoneThr[11].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[11].Status);
                     Value16000 = FormatValue(ttoneThr[12].Intensity1.ToString(CultureInfo.CurrentCulture), ttoneThr[12].Status);
                    break;

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private List<Tuple<string, TPointStatus, string>> GetNewStatusList()
        {
            return new List<Tuple<string, TPointStatus, string>>();
        }

		#region Properties

		/// <summary>
		/// Plain stored value with no change notification; Value125 and the export methods read it
		/// again each time they run.
		/// </summary>
		public TestDataTypeEnum TestDataType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _testDataType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _testDataType = value;
            }
        }

		#endregion

		/// <summary>
		/// Removes any entry for valueName before adding, so the latest call wins: adding
		/// ("Value250", Normal, "30") after ("Value250", NoResponse, "NR") leaves only the "30"
		/// entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddStatusToList(string valueName, TPointStatus tStatus, string value)
        {
            _StatusList.RemoveAll(item => item.Item1 == valueName);
            _StatusList.Add(new Tuple<string, TPointStatus, string>(valueName, tStatus, value));
        }

		/// <summary>
		/// Parses the stored text of valueName as a short in the current culture. With no entry,
		/// FirstOrDefault gives null and reading Item3 throws. That case, and texts such as "NR",
		/// "-" or "12.5" that Convert.ToInt16 rejects, all return short.MinValue (-32768), which
		/// FormatValue shows as "-" for a DidNotTest point.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private short GetValueFromStatusList(string valueName)
        {
            try
            {
                return Convert.ToInt16(_StatusList.FirstOrDefault(item => item.Item1 == valueName).Item3);
            }
            catch (Exception)
            {
                return short.MinValue;
            }
        }

		/// <summary>
		/// Records valueName in the status list and returns a status for display. The recorded
		/// status distinguishes only "-" and "NR", so "UNM" and every number are recorded as
		/// Normal. The returned status comes from GetPointStatus, which gives NotMeasurable for
		/// "UNM".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private TPointStatus AddStatusToList(string valueName, string value)
        {
            TPointStatus tStatus = GetPointStatus(value);

            if (value != NoMeasure && value != localNR)
            {
                AddStatusToList(valueName, TPointStatus.Normal, value);
            }
            else if (value == NoMeasure)
            {
                AddStatusToList(valueName, TPointStatus.DidNotTest, value);
            }
            else
            {
                AddStatusToList(valueName, TPointStatus.NoResponse, value);
            }

            return tStatus;
        }

		/// <summary>
		/// Maps a displayed text back to a status by exact, case-sensitive comparison. Any other
		/// text, including numbers, an empty string or lower-case "nr", counts as Normal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private TPointStatus GetPointStatus(string value)
        {
            if (value == localNR)
                return TPointStatus.NoResponse;
            else if (value == NoMeasure)
                return TPointStatus.DidNotTest;
            else if (value == localUNM)
                return TPointStatus.NotMeasurable;
            else return TPointStatus.Normal;
        }

		/// <summary>
		/// Chooses the text shown for a level. NoResponse and NotMeasurable override the level.
		/// DidNotTest gives "-" only when the level text is empty or equals short.MinValue; in
		/// every other case the level text is returned unchanged. Example: ("-32768", DidNotTest)
		/// gives "-", while ("35", DidNotTest) stays "35".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FormatValue(string value, TPointStatus tPointStatus)
        {
            if (tPointStatus == TPointStatus.NoResponse)
                value = localNR;
            else if (tPointStatus == TPointStatus.NotMeasurable)
                value = localUNM;
            else if (tPointStatus == TPointStatus.DidNotTest && (value == string.Empty || Convert.ToDouble(value) == short.MinValue))
                value = NoMeasure;

            return value;
        }

		/// <summary>
		/// Records the entered text in the status list before formatting it, so a later export
		/// reads its level from this text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FormatValue(string value, string valueName)
        {
            return FormatValue(value, AddStatusToList(valueName, value));
        }

		#region SetForTestDataTypes

		#endregion

		#region AudiogramProperties

		/// <summary>
		/// Unlike the other frequency getters, this one converts Intensity1 for display through the
		/// HearingLevel UnitConverter for the current TestDataType. Any failure, a null _ttoneThr
		/// included, returns the last value set. The setter only stores and notifies and never
		/// writes into the collection, so while the collection is readable the getter keeps showing
		/// the collection's level.
		/// </summary>
		[DisplayName("125")]
		public string Value125
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    // A name listed in PropertiesMakedAsZero shows "-" even when the collection
                    // holds a level.
                    if (IsPropertityMaskedZero("Value125"))
                        return NoMeasure;

                  UnitConverter unitConverter =  UnitConverter.GetUnitConverter(UnitType.HearingLevel, TestDataType);
                  double levelValue = unitConverter.CalcToDoubleForDisplay(_ttoneThr[0].Intensity1, TestDataType);

                    // The converted level is written in the current culture, so 12.5 appears as
                    // "12,5" under a German culture.
                    return FormatValue(levelValue.ToString(CultureInfo.CurrentCulture), _ttoneThr[0].Status);
                }
                catch (Exception)
                {
                    return _Value125;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Notifies only on a real change, so assigning the same text twice raises one
                // event.
                if (_Value125 != value)
                {
                    _Value125 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value125"));
                }
            }
        }

		/// <summary>
		/// Reads slot 1 and shows its level text without unit conversion. The later frequencies
		/// follow the same pattern, slot 2 for 500 Hz up to slot 12 for 16 kHz.
		/// </summary>
		[DisplayName("250")]
		public string Value250
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value250"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[1].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[1].Status);
                }
                catch (Exception e)
                {
                    return _Value250;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value250 != value)
                {
                    _Value250 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value250"));
                }
            }
        }

		[DisplayName("500")]
		public string Value500
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value500"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[2].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[2].Status);
                }
                catch (Exception)
                {
                    return _Value500;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value500 != value)
                {
                    _Value500 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value500"));
                }
            }
        }


		[DisplayName("750")]
		public string Value750
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value750"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[3].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[3].Status);
                }
                catch (Exception)
                {
                    return _Value750;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value750 != value)
                {
                    _Value750 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value750"));
                }
            }
        }

		/// <summary>
		/// GetPropertyDisplayName reads the DisplayName text as the label. The frequency used on
		/// export comes from the property name instead, so renaming Value1000 changes the exported
		/// Freq1.
		/// </summary>
		[DisplayName("1K")]
        public string Value1000
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value1000"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[4].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[4].Status);
                }
                catch (Exception)
                {
                    return _Value1000;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value1000 != value)
                {
                    _Value1000 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value1000"));
                }
            }
        }

		[DisplayName("1.5K")]
		public string Value1500
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value1500"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[5].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[5].Status);
                }
                catch (Exception)
                {
                    return _Value1500;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value1500 != value)
                {
                    _Value1500 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value1500"));
                }
            }
        }

		[DisplayName("2K")]
		public string Value2000
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value2000"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[6].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[6].Status);
                }
                catch (Exception)
                {
                    return _Value2000;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value2000 != value)
                {
                    _Value2000 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value2000"));
                }
            }
        }

		[DisplayName("3K")]
		public string Value3000
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value3000"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[7].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[7].Status);
                }
                catch (Exception)
                {
                    return _Value3000;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value3000 != value)
                {
                    _Value3000 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value3000"));
                }
            }
        }

		[DisplayName("4K")]
		public string Value4000
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value4000"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[8].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[8].Status);
                }
                catch (Exception)
                {
                    return _Value4000;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value4000 != value)
                {
                    _Value4000 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value4000"));
                }
            }
        }

		[DisplayName("6K")]
        public string Value6000
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value6000"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[9].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[9].Status);
                }
                catch (Exception)
                {
                    return _Value6000;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value6000 != value)
                {
                    _Value6000 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value6000"));
                }
            }
        }

		[DisplayName("8K")]
		public string Value8000
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value8000"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[10].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[10].Status);
                }
                catch (Exception)
                {
                    return _Value8000;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value8000 != value)
                {
                    _Value8000 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value8000"));
                }
            }
        }

		/// <summary>
		/// Slot 11, so this getter reads the collection only when it holds at least 12 points;
		/// otherwise it returns _Value12000.
		/// </summary>
		[DisplayName("12K")]
		public string Value12000
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value12000"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[11].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[11].Status);
                }
                catch (Exception)
                {
                    return _Value12000;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value12000 != value)
                {
                    _Value12000 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value12000"));
                }
            }
        }

		/// <summary>
		/// Slot 12, the last slot read. On export, 16000 is converted to a short, and it fits.
		/// </summary>
		[DisplayName("16K")]
		public string Value16000
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (IsPropertityMaskedZero("Value16000"))
                        return NoMeasure;

                    return FormatValue(_ttoneThr[12].Intensity1.ToString(CultureInfo.CurrentCulture), _ttoneThr[12].Status);
                }
                catch (Exception)
                {
                    return _Value16000;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_Value16000 != value)
                {
                    _Value16000 = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Value16000"));
                }
            }
        }

        #endregion

        #region Methoden

        /// <summary>
		/// Gibt alle Properties als TTonePoint-Array zurück
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TTonePoint[] GetPropertiesAsMaskingTTonePoints(TestDataTypeEnum testDataType)
        {
            // Builds one tone point per frequency property and skips masked names. For
            // StimulusRight, each point's level is also converted for storage into HIDQ_ThrObj[0],
            // so after the loop that slot holds the level of the last property visited.
            List<TTonePoint> tonePoints = new List<TTonePoint>();

            // GetProperties returns all public properties, TestDataType included, in no defined
            // order. The array order, and the value left in HIDQ_ThrObj[0], follow reflection
            // order rather than frequency.
            PropertyInfo[] properties = GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                // Only names that become an integer once "Value" is removed count: "Value1000"
                // gives 1000, while "TestDataType" fails to parse and is skipped. Replace removes
                // every "Value" in the name, not only a prefix.
                if (int.TryParse(property.Name.Replace("Value", ""), out int freq))
                {
                    if (IsPropertityMaskedZero($"Value{freq}"))
                        continue;

                    // Lvl comes from the status list, not from the displayed text. A frequency
                    // that was never entered through AddStatusToList therefore gets
                    // short.MinValue. A value that was never set reads as not tested.
                    tonePoints.Add(new TTonePoint
                    {
                        Intensity1 = GetValueFromStatusList($"Value{freq}"),
                        Freq1 = Convert.ToInt16(freq),
                        Status = GetPointStatus(property.GetValue(this, null)?.ToString() ?? NoMeasure)
                    });

                    // The switch tests the parameter, but the converter below is chosen by the
                    // TestDataType property, and the two can differ.
                    switch (testDataType)
                    {
                        case TestDataTypeEnum.StimulusRight:

                            UnitConverter unitConverter =  UnitConverter.GetUnitConverter(UnitType.ConductionLevel, TestDataType);
                            // Reads the level from the status list again, so a frequency with no
                            // entry converts short.MinValue.
                            double levelValue = unitConverter.CalcToDoubleForStorage(GetValueFromStatusList($"Value{freq}"));

                            HIDQ_ThrObj[0] = levelValue;
                            break;
                    }
                }
            }
            return tonePoints.ToArray();
        }

		/// <summary>
		/// Gibt alle Properties als TTonePoint-Array zurück
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TTonePoint[] GetPropertiesAsTTonePoints(TestDataTypeEnum testDataType)
        {
            // Runs the same steps as GetPropertiesAsMaskingTTonePoints: reflection over the
            // properties, masked names skipped, level from the status list, status from the
            // displayed text, and for StimulusRight HIDQ_ThrObj[0] overwritten once per frequency.
            List<TTonePoint> tonePoints = new List<TTonePoint>();

            PropertyInfo[] properties = GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                if (int.TryParse(property.Name.Replace("Value", ""), out int freq))
                {
                    if (IsPropertityMaskedZero($"Value{freq}"))
                        continue;

                    // Intensity1 and Status come from different sources: the status list for the
                    // level and the current getter text for the status.
                    tonePoints.Add(new TTonePoint
                    {
                        Intensity1 = GetValueFromStatusList($"Value{freq}"),
                        Freq1 = Convert.ToInt16(freq),
                        Status = GetPointStatus(property.GetValue(this, null)?.ToString() ?? NoMeasure)
                    });

                    switch (testDataType)
                    {
                        case TestDataTypeEnum.StimulusRight:

                            UnitConverter unitConverter = UnitConverter.GetUnitConverter(UnitType.ConductionLevel, TestDataType);
                            double levelValue = unitConverter.CalcToDoubleForStorage(GetValueFromStatusList($"Value{freq}"));

                            HIDQ_ThrObj[0] = levelValue;
                            break;
                    }
                }
            }
            return tonePoints.ToArray();
        }

        /// <summary>
        /// Exact, case-sensitive match on the property name: "Value500" matches, "value500" does
        /// not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsPropertityMaskedZero(string propertyName)
        {
            return PropertiesMakedAsZero.Contains(propertyName);
        }

        /// <summary>
        /// Gibt den in der DisplayName-Annotation angegebenen Eigenschaftsnamen zurück 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetPropertyDisplayName(object descriptor)
        {
            // Uses only a DisplayName declared on the property itself, not an inherited one; the
            // PropertyInfo of Value1500 gives "1.5K". A descriptor of another type, null, or a
            // property without the attribute gives an empty string.
            PropertyInfo pi = descriptor as PropertyInfo;
            if (pi != null)
            {
                var att = pi.GetCustomAttributes(typeof(DisplayNameAttribute), false);
                if (att.Length > 0)
                {
                    return ((DisplayNameAttribute)att[0]).DisplayName;
                }
            }

            return "";
        }

		#endregion

		#region Relocation lines

		/// <summary>
		/// Stores key directly as the level in slot 0 of HIDQ_ThrObj, with no unit conversion, and
		/// overwrites whatever the last export left there.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetValueFromChart(int key, int i)
        {

            {
                HIDQ_ThrObj[0] = key;
            }

        }
        #endregion

        #region MaskingViewModel

		/// <summary>
		/// Throws when a numeric text lies outside the validator's range, or when a whole-number
		/// text fails its 5 dB step check. It passes "-", "NR", an empty string, and any text that
		/// does not parse as a number, such as "UNM". A decimal text such as "12.5" gets the range
		/// check but not the step check, because IsInteger rejects it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ValidateValue(string valueText)
        {

            try
            {
                if (valueText.ToString() == NoMeasurement || valueText.ToString() == NoResponseMeasurement || String.IsNullOrEmpty(valueText))
                    return;

                // Parsing uses the current culture, so "12,5" is a number under a German culture
                // but not under an English one.
                if (IsDouble(valueText))
                {
                    double value = Convert.ToDouble(valueText);
                    if (!ClinicalPlatformService.V200.AudiogramWrapperValuesValidator.CheckValueRange(value))
                        throw new Exception(string.Format("Invalid hearing level value {0} for Pure-tone audiogram. The value range must be between {1} to {2} dB",
                            value, ClinicalPlatformService.V200.AudiogramWrapperValuesValidator.minValue, ClinicalPlatformService.V200.AudiogramWrapperValuesValidator.maxValue));

                    if (IsInteger(valueText) && !ClinicalPlatformService.V200.AudiogramWrapperValuesValidator.CheckForStepSize(value, 5))
                        throw new Exception(string.Format("Invalid hearing level value {0} for Pure-tone audiogram. The value should be in 5dB( eg : 10,15,20,25,30...)", value));
                }
            }
            catch (Exception)
            {
                // Rethrows the same exception and keeps its stack trace.
                throw;
            }
        }

		/// <summary>
		/// Float style allows surrounding white space, a leading sign, a decimal point and an
		/// exponent, but no group separators; "1e2" passes and "1,000" fails.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsDouble(string valueText)
        {
            double value;
            return double.TryParse(valueText, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

		/// <summary>
		/// Integer style accepts digits with optional white space and a leading sign only, so "-5"
		/// passes and "5.0" fails.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsInteger(string valueText)
        {
            int value;
            return int.TryParse(valueText, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }

		#endregion

	}
}
