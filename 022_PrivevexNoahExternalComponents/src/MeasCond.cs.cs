using log4net;

namespace Privevex.Noah.ExternalComponents
{
	/// <summary>
	/// TMeasCond
	/// 
	/// This class contains parameters for pure-tone (modulated and non-modulated) and unmodulated speech audiometry.
	/// </summary>
	public class TMeasCond : NoahObjectsCommon
    {
        /// <summary>
        /// Each stimulus setting below has a masking counterpart of the same type, so the fields
        /// come in pairs. Add, remove or reorder them as pairs and keep Assign, IsEqual and every
        /// Encode and Decode in step.
        /// </summary>
        private TSignalType _StimulusSignalType;
        public TSignalType StimulusSignalType
        {
            get { return _StimulusSignalType; }
            set { _StimulusSignalType = value; }
        }

        private TSignalType _MaskingSignalType;
        public TSignalType MaskingSignalType
        {
            get { return _MaskingSignalType; }
            set { _MaskingSignalType = value; }
        }

        /// <summary>
        /// Every short setting holds only -32768 to 32767. A larger value must be narrowed before
        /// it is assigned, and the narrowing can change the number.
        /// </summary>
        private short _StimulusWarbleModulation;
        public short StimulusWarbleModulation
        {
            get { return _StimulusWarbleModulation; }
            set { _StimulusWarbleModulation = value; }
        }

        private short _MaskingWarbleModulation;
        public short MaskingWarbleModulation
        {
            get { return _MaskingWarbleModulation; }
            set { _MaskingWarbleModulation = value; }
        }

        private short _StimulusWarbleModulationSize;
        public short StimulusWarbleModulationSize
        {
            get { return _StimulusWarbleModulationSize; }
            set { _StimulusWarbleModulationSize = value; }
        }

        private short _MaskingWarbleModulationSize;
        public short MaskingWarbleModulationSize
        {
            get { return _MaskingWarbleModulationSize; }
            set { _MaskingWarbleModulationSize = value; }
        }

        private TAUXParm _StimulusAuxiliary;
        public TAUXParm StimulusAuxiliary
        {
            get { return _StimulusAuxiliary; }
            set { _StimulusAuxiliary = value; }
        }

        private TAUXParm _MaskingAuxiliary;
        public TAUXParm MaskingAuxiliary
        {
            get { return _MaskingAuxiliary; }
            set { _MaskingAuxiliary = value; }
        }

        private TSignalOutput _StimulusSignalOutput;
        public TSignalOutput StimulusSignalOutput
        {
            get { return _StimulusSignalOutput; }
            set { _StimulusSignalOutput = value; }
        }

        private TSignalOutput _MaskingSignalOutput;
        public TSignalOutput MaskingSignalOutput
        {
            get { return _MaskingSignalOutput; }
            set { _MaskingSignalOutput = value; }
        }

        private TPresentType _StimulusPresentationType;
        public TPresentType StimulusPresentationType
        {
            get { return _StimulusPresentationType; }
            set { _StimulusPresentationType = value; }
        }

        private TPresentType _MaskingPresentationType;
        public TPresentType MaskingPresentationType
        {
            get { return _MaskingPresentationType; }
            set { _MaskingPresentationType = value; }
        }

        private short _StimulusPulseModulation;
        public short StimulusPulseModulation
        {
            get { return _StimulusPulseModulation; }
            set { _StimulusPulseModulation = value; }
        }

        private short _MaskingPulseModulation;
        public short MaskingPulseModulation
        {
            get { return _MaskingPulseModulation; }
            set { _MaskingPulseModulation = value; }
        }

        private short _StimulusPulseCycle;
        public short StimulusPulseCycle
        {
            get { return _StimulusPulseCycle; }
            set { _StimulusPulseCycle = value; }
        }

        private short _MaskingPulseCycle;
        public short MaskingPulseCycle
        {
            get { return _MaskingPulseCycle; }
            set { _MaskingPulseCycle = value; }
        }

        private short _StimulusAmplitudeModulation;
        public short StimulusAmplitudeModulation
        {
            get { return _StimulusAmplitudeModulation; }
            set { _StimulusAmplitudeModulation = value; }
        }

        private short _MaskingAmplitudeModulation;
        public short MaskingAmplitudeModulation
        {
            get { return _MaskingAmplitudeModulation; }
            set { _MaskingAmplitudeModulation = value; }
        }

        private short _StimulusFrequencyModulation;
        public short StimulusFrequencyModulation
        {
            get { return _StimulusFrequencyModulation; }
            set { _StimulusFrequencyModulation = value; }
        }

        private short _MaskingFrequencyModulation;
        public short MaskingFrequencyModulation
        {
            get { return _MaskingFrequencyModulation; }
            set { _MaskingFrequencyModulation = value; }
        }

        private short _StimulusOnTime;
        public short StimulusOnTime
        {
            get { return _StimulusOnTime; }
            set { _StimulusOnTime = value; }
        }

        private short _MaskingOnTime;
        public short MaskingOnTime
        {
            get { return _MaskingOnTime; }
            set { _MaskingOnTime = value; }
        }

        private short _StimulusOffTime;
        public short StimulusOffTime
        {
            get { return _StimulusOffTime; }
            set { _StimulusOffTime = value; }
        }

        private short _MaskingOffTime;
        public short MaskingOffTime
        {
            get { return _MaskingOffTime; }
            set { _MaskingOffTime = value; }
        }

        private short _StimulusSiSiParameter;
        public short StimulusSiSiParameter
        {
            get { return _StimulusSiSiParameter; }
            set { _StimulusSiSiParameter = value; }
        }

        private short _MaskingSiSiParameter;
        public short MaskingSiSiParameter
        {
            get { return _MaskingSiSiParameter; }
            set { _MaskingSiSiParameter = value; }
        }

        private TTransType _StimulusTransducerType;
        public TTransType StimulusTransducerType
        {
            get { return _StimulusTransducerType; }
            set { _StimulusTransducerType = value; }
        }

        private TTransType _MaskingTransducerType;
        public TTransType MaskingTransducerType
        {
            get { return _MaskingTransducerType; }
            set { _MaskingTransducerType = value; }
        }

        private TTransCalStand _StimulusTransducerCalibrationStandard;
        public TTransCalStand StimulusTransducerCalibrationStandard
        {
            get { return _StimulusTransducerCalibrationStandard; }
            set { _StimulusTransducerCalibrationStandard = value; }
        }

        private TTransCalStand _MaskingTransducerCalibrationStandard;
        public TTransCalStand MaskingTransducerCalibrationStandard
        {
            get { return (_MaskingTransducerCalibrationStandard); }
            set { _MaskingTransducerCalibrationStandard = value; }
        }

        private TdBWeighting _StimulusdBWeighting;
        public TdBWeighting StimulusdBWeighting
        {
            get { return (_StimulusdBWeighting); }
            set { _StimulusdBWeighting = value; }
        }

        private TdBWeighting _MaskingdBWeighting;
        public TdBWeighting MaskingdBWeighting
        {
            get { return (_MaskingdBWeighting); }
            set { _MaskingdBWeighting = value; }
        }

        /// <summary>
        /// Instruments 1 and 2 each have their own condition. Neither one is derived from the
        /// other.
        /// </summary>
        private THICondition _HearingInstrument_1_Condition;
        public THICondition HearingInstrument_1_Condition
        {
            get { return _HearingInstrument_1_Condition; }
            set { _HearingInstrument_1_Condition = value; }
        }

        private THICondition _HearingInstrument_2_Condition;
        public THICondition HearingInstrument_2_Condition
        {
            get { return _HearingInstrument_2_Condition; }
            set { _HearingInstrument_2_Condition = value; }
        }

        private TSpeechThresholdType _SpeechThresholdType;
        public TSpeechThresholdType SpeechThresholdType
        {
            get { return _SpeechThresholdType; }
            set { _SpeechThresholdType = value; }
        }

        /// <summary>
        /// These string fields start as null and stay null until they are set or decoded. Callers
        /// must allow for null as well as an empty string.
        /// </summary>
        private string _TransducerDescription;
        public string TransducerDescription
        {
            get { return _TransducerDescription; }
            set { _TransducerDescription = value; }
        }

        private string _HearingInstrumentDescription;
        public string HearingInstrumentDescription
        {
            get { return _HearingInstrumentDescription; }
            set { _HearingInstrumentDescription = value; }
        }

        private string _AuxiliaryParameterDescription;
        public string AuxiliaryParameterDescription
        {
            get { return _AuxiliaryParameterDescription; }
            set { _AuxiliaryParameterDescription = value; }
        }

        private string _WordListName;
        public string WordListName
        {
            get { return _WordListName; }
            set { _WordListName = value; }
        }

        public void SetDefaultValues()
        {
            
        }

        /// <summary>
        /// BeginEdit comes first and EndEdit sits in finally, so the edit is always closed, even
        /// when the copy throws. Notifications are switched off only after BeginEdit, so the
        /// per-field changes made during the copy are not reported one by one.
        /// </summary>
        public void Assign(TMeasCond src)
        {
            BeginEdit();
            try
            {
                NotifyEnabled = false;

                InternalAssign(src);
            }
            finally
            {
                EndEdit();
            }
        }

        internal void InternalAssign(TMeasCond src)
        {
        }

        public bool IsEqual(TMeasCond obj, bool isMasked, bool isSpeech)
        {
            bool result = false;
            return (result);
        }

        /// <summary>
        /// This overload compares with isMasked and isSpeech both false.
        /// </summary>
        public bool IsEqual(TMeasCond obj)
        {
            return (IsEqual(obj, false, false));
        }

        public bool HasDefaultValuesOnly()
        {
            bool result = false;
            return (result);
        }

        /// <summary>
        /// Decode and Encode are one binary pair. Each field must be read in the same order and
        /// form it was written, or every later field in the blob goes out of line.
        /// </summary>
        public override void Decode(BlobReader br)
        {
        }

        public override void Encode(BlobWriter bw)
        {
        }

        /// <summary>
        /// Decode100 and Encode100 are a separate pair from Decode and Encode. Keep each reader
        /// matched to its own writer.
        /// </summary>
        override public void Decode100(BlobReader br)
        {
        }

        override public void Encode100(BlobWriter bw)
        {
        }

        override public bool Encode(NoahXmlWriter stream)
        {
            return (false);
}

        override public void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
        }
    }
}
