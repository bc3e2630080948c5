/*
 * Holds one set of audiometry measurement conditions and converts it to and from two binary
 * layouts and XML. Most settings come as stimulus and masking pairs of enum or short values,
 * followed by two hearing-instrument conditions, a speech threshold type and four free texts.
 * Decode100 and Encode100 carry the 35 settings as 16-bit values in one fixed order. Decode and
 * Encode run that same sequence and then append the four texts. The XML pair writes only the
 * values that are set and, on reading, resets every value whose element is absent. Assign copies
 * another instance between BeginEdit and EndEdit through InternalAssign, which code in the same
 * assembly can also call directly.
 */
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
        /// Settings come in stimulus and masking pairs, and every encoder and decoder below handles
        /// the stimulus member first with its masking twin right after it. A new pair must go into
        /// the same place in Decode100, Encode100, both XML methods and InternalAssign, or the blob
        /// order and the copies fall out of step.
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
        /// Short settings are stored exactly as they come from or go to the blob, with no scaling
        /// or range check. In XML a value equal to Constants.UndefInt counts as absent and is not
        /// written.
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

        /// <summary>
        /// On and off times are separate shorts for each channel, and nothing here checks them
        /// against each other or against the pulse values, so any combination round-trips
        /// unchanged.
        /// </summary>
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
        /// These two are numbered instruments 1 and 2, not a stimulus and masking pair, and they
        /// sit one after the other near the end of the settings sequence.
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

        /// <summary>
        /// This setting has no masking twin and is the last of the 35 values in the 100 layout.
        /// </summary>
        private TSpeechThresholdType _SpeechThresholdType;
        public TSpeechThresholdType SpeechThresholdType
        {
            get { return _SpeechThresholdType; }
            set { _SpeechThresholdType = value; }
        }

        /// <summary>
        /// The four texts from here down are not part of the 100 layout: only Decode, Encode and
        /// the XML methods carry them, so an object filled by Decode100 keeps whatever texts it
        /// held before.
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
        /// Copies every setting and text from src into this object. The finally block makes EndEdit
        /// run even when InternalAssign throws, for example on a null src, so the edit bracket does
        /// not stay open. NotifyEnabled is switched off after BeginEdit and before the first field
        /// changes, and this method does not switch it back on.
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

        /// <summary>
        /// Writes the 39 backing fields directly, the 35 settings and then the 4 texts, without
        /// going through the property setters. Enum and short values are copied by value, and the
        /// strings share src's instances, which cannot change because strings are immutable. This
        /// method does no edit bracketing of its own, so a caller that uses it without Assign gets
        /// no BeginEdit or EndEdit.
        /// </summary>
        internal void InternalAssign(TMeasCond src)
        {
            _StimulusSignalType = src._StimulusSignalType;
            _MaskingSignalType = src._MaskingSignalType;
            _StimulusWarbleModulation = src._StimulusWarbleModulation;
            _MaskingWarbleModulation = src._MaskingWarbleModulation;
            _StimulusWarbleModulationSize = src._StimulusWarbleModulationSize;
            _MaskingWarbleModulationSize = src._MaskingWarbleModulationSize;
            _StimulusAuxiliary = src._StimulusAuxiliary;
            _MaskingAuxiliary = src._MaskingAuxiliary;
            _StimulusSignalOutput = src._StimulusSignalOutput;
            _MaskingSignalOutput = src._MaskingSignalOutput;
            _StimulusPresentationType = src._StimulusPresentationType;
            _MaskingPresentationType = src._MaskingPresentationType;
            _StimulusPulseModulation = src._StimulusPulseModulation;
            _MaskingPulseModulation = src._MaskingPulseModulation;
            _StimulusPulseCycle = src._StimulusPulseCycle;
            _MaskingPulseCycle = src._MaskingPulseCycle;
            _StimulusAmplitudeModulation = src._StimulusAmplitudeModulation;
            _MaskingAmplitudeModulation = src._MaskingAmplitudeModulation;
            _StimulusFrequencyModulation = src._StimulusFrequencyModulation;
            _MaskingFrequencyModulation = src._MaskingFrequencyModulation;
            _StimulusOnTime = src._StimulusOnTime;
            _MaskingOnTime = src._MaskingOnTime;
            _StimulusOffTime = src._StimulusOffTime;
            _MaskingOffTime = src._MaskingOffTime;
            _StimulusSiSiParameter = src._StimulusSiSiParameter;
            _MaskingSiSiParameter = src._MaskingSiSiParameter;
            _StimulusTransducerType = src._StimulusTransducerType;
            _MaskingTransducerType = src._MaskingTransducerType;
            _StimulusTransducerCalibrationStandard = src._StimulusTransducerCalibrationStandard;
            _MaskingTransducerCalibrationStandard = src._MaskingTransducerCalibrationStandard;
            _StimulusdBWeighting = src._StimulusdBWeighting;
            _MaskingdBWeighting = src._MaskingdBWeighting;
            _HearingInstrument_1_Condition = src._HearingInstrument_1_Condition;
            _HearingInstrument_2_Condition = src._HearingInstrument_2_Condition;
            _SpeechThresholdType = src._SpeechThresholdType;
            _TransducerDescription = src._TransducerDescription;
            _HearingInstrumentDescription = src._HearingInstrumentDescription;
            _AuxiliaryParameterDescription = src._AuxiliaryParameterDescription;
            _WordListName = src._WordListName;
        }

        public bool IsEqual(TMeasCond obj, bool isMasked, bool isSpeech)
        {
            bool result = false;
            return (result);
        }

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
        /// This is the full binary layout, exactly what Encode writes. The read order here must
        /// stay identical to the write order there, because one missing or reordered read shifts
        /// every later value.
        /// </summary>
        public override void Decode(BlobReader br)
        {
            // The settings as the 100 layout holds them, then the description texts.
            Decode100(br);
            TransducerDescription = br.ReadRecString();
            HearingInstrumentDescription = br.ReadRecString();
            AuxiliaryParameterDescription = br.ReadRecString();
            WordListName = br.ReadRecString();
        }

        /// <summary>
        /// The first part of the output is what Encode100 writes, value for value. The four texts
        /// follow as record strings in the same order that Decode reads them back.
        /// </summary>
        public override void Encode(BlobWriter bw)
        {
            Encode100(bw);
            bw.WriteRecString(TransducerDescription);
            bw.WriteRecString(HearingInstrumentDescription);
            bw.WriteRecString(AuxiliaryParameterDescription);
            bw.WriteRecString(WordListName);
        }

        /// <summary>
        /// Reads 35 values with ReadInt16 in the order that Encode100 writes them. Each enum field
        /// takes the raw number through a cast, which C# accepts for any value. An unnamed code
        /// read from the blob, say 99, is therefore stored unchanged and is written back as 99.
        /// </summary>
        override public void Decode100(BlobReader br)
        {
            // The 100 layout has the settings only, without the description texts.
            StimulusSignalType = (TSignalType)br.ReadInt16();
            MaskingSignalType = (TSignalType)br.ReadInt16();
            StimulusWarbleModulation = br.ReadInt16();
            MaskingWarbleModulation = br.ReadInt16();
            StimulusWarbleModulationSize = br.ReadInt16();
            MaskingWarbleModulationSize = br.ReadInt16();
            StimulusAuxiliary = (TAUXParm)br.ReadInt16();
            MaskingAuxiliary = (TAUXParm)br.ReadInt16();
            StimulusSignalOutput = (TSignalOutput)br.ReadInt16();
            MaskingSignalOutput = (TSignalOutput)br.ReadInt16();
            StimulusPresentationType = (TPresentType)br.ReadInt16();
            MaskingPresentationType = (TPresentType)br.ReadInt16();
            StimulusPulseModulation = br.ReadInt16();
            MaskingPulseModulation = br.ReadInt16();
            StimulusPulseCycle = br.ReadInt16();
            MaskingPulseCycle = br.ReadInt16();
            StimulusAmplitudeModulation = br.ReadInt16();
            MaskingAmplitudeModulation = br.ReadInt16();
            StimulusFrequencyModulation = br.ReadInt16();
            MaskingFrequencyModulation = br.ReadInt16();
            // The on and off times are values 21 to 24 of the 35: StimulusOnTime is 21,
            // MaskingOnTime 22, StimulusOffTime 23 and MaskingOffTime 24.
            StimulusOnTime = br.ReadInt16();
            MaskingOnTime = br.ReadInt16();
            StimulusOffTime = br.ReadInt16();
            MaskingOffTime = br.ReadInt16();
            StimulusSiSiParameter = br.ReadInt16();
            MaskingSiSiParameter = br.ReadInt16();
            StimulusTransducerType = (TTransType)br.ReadInt16();
            MaskingTransducerType = (TTransType)br.ReadInt16();
            StimulusTransducerCalibrationStandard = (TTransCalStand)br.ReadInt16();
            MaskingTransducerCalibrationStandard = (TTransCalStand)br.ReadInt16();
            StimulusdBWeighting = (TdBWeighting)br.ReadInt16();
            MaskingdBWeighting = (TdBWeighting)br.ReadInt16();
            // The two hearing-instrument conditions and the speech threshold type close the
            // sequence, and nothing in the 100 layout follows SpeechThresholdType.
            HearingInstrument_1_Condition = (THICondition)br.ReadInt16();
            HearingInstrument_2_Condition = (THICondition)br.ReadInt16();
            SpeechThresholdType = (TSpeechThresholdType)br.ReadInt16();
        }

        /// <summary>
        /// Mirrors Decode100 step by step. Each enum is cast to short and written, and each short
        /// is written as it is, so value N written here is value N read there.
        /// </summary>
        override public void Encode100(BlobWriter bw)
        {
            bw.WriteInt16((short)StimulusSignalType);
            bw.WriteInt16((short)MaskingSignalType);
            bw.WriteInt16(StimulusWarbleModulation);
            bw.WriteInt16(MaskingWarbleModulation);
            bw.WriteInt16(StimulusWarbleModulationSize);
            bw.WriteInt16(MaskingWarbleModulationSize);
            bw.WriteInt16((short)StimulusAuxiliary);
            bw.WriteInt16((short)MaskingAuxiliary);
            bw.WriteInt16((short)StimulusSignalOutput);
            bw.WriteInt16((short)MaskingSignalOutput);
            bw.WriteInt16((short)StimulusPresentationType);
            bw.WriteInt16((short)MaskingPresentationType);
            bw.WriteInt16(StimulusPulseModulation);
            bw.WriteInt16(MaskingPulseModulation);
            bw.WriteInt16(StimulusPulseCycle);
            bw.WriteInt16(MaskingPulseCycle);
            bw.WriteInt16(StimulusAmplitudeModulation);
            bw.WriteInt16(MaskingAmplitudeModulation);
            bw.WriteInt16(StimulusFrequencyModulation);
            bw.WriteInt16(MaskingFrequencyModulation);
            bw.WriteInt16(StimulusOnTime);
            bw.WriteInt16(MaskingOnTime);
            bw.WriteInt16(StimulusOffTime);
            bw.WriteInt16(MaskingOffTime);
            bw.WriteInt16(StimulusSiSiParameter);
            bw.WriteInt16(MaskingSiSiParameter);
            bw.WriteInt16((short)StimulusTransducerType);
            bw.WriteInt16((short)MaskingTransducerType);
            bw.WriteInt16((short)StimulusTransducerCalibrationStandard);
            bw.WriteInt16((short)MaskingTransducerCalibrationStandard);
            bw.WriteInt16((short)StimulusdBWeighting);
            bw.WriteInt16((short)MaskingdBWeighting);
            bw.WriteInt16((short)HearingInstrument_1_Condition);
            bw.WriteInt16((short)HearingInstrument_2_Condition);
            bw.WriteInt16((short)SpeechThresholdType);
        }

        /// <summary>
        /// Writes one element for each value that is set and returns whether it wrote any, so a
        /// caller can tell an empty condition set from a filled one. Enums are written by name
        /// through ToString, so an enum value with no named member appears as its number.
        /// </summary>
        override public bool Encode(NoahXmlWriter stream)
        {
            bool bHasData = false;
            // Element names are the property names in lower case, and Decode looks up the same
            // strings. Renaming one here without renaming it there drops that value on the next
            // read.
            if (!StimulusSignalType.IsEmptyValue())
            {
                stream.WriteElementString("stimulussignaltype", StimulusSignalType.ToString());
                bHasData = true;
            }
            if (!MaskingSignalType.IsEmptyValue())
            {
                stream.WriteElementString("maskingsignaltype", MaskingSignalType.ToString());
                bHasData = true;
            }
            // Only the Constants.UndefInt marker is left out, and every other value is written,
            // zero and negatives included. Example: with StimulusPulseCycle at 0, the
            // stimuluspulsecycle element is written as 0 and bHasData becomes true.
            if (StimulusWarbleModulation != Constants.UndefInt)
            {
                stream.WriteElementString("stimuluswarblemodulation", StimulusWarbleModulation);
                bHasData = true;
            }
            if (MaskingWarbleModulation != Constants.UndefInt)
            {
                stream.WriteElementString("maskingwarblemodulation", MaskingWarbleModulation);
                bHasData = true;
            }
            if (StimulusWarbleModulationSize != Constants.UndefInt)
            {
                stream.WriteElementString("stimuluswarblemodulationsize", StimulusWarbleModulationSize);
                bHasData = true;
            }
            if (MaskingWarbleModulationSize != Constants.UndefInt)
            {
                stream.WriteElementString("maskingwarblemodulationsize", MaskingWarbleModulationSize);
                bHasData = true;
            }
            if (!StimulusAuxiliary.IsEmptyValue())
            {
                stream.WriteElementString("stimulusauxiliary", StimulusAuxiliary.ToString());
                bHasData = true;
            }
            if (!MaskingAuxiliary.IsEmptyValue())
            {
                stream.WriteElementString("maskingauxiliary", MaskingAuxiliary.ToString());
                bHasData = true;
            }
            if (!StimulusSignalOutput.IsEmptyValue())
            {
                stream.WriteElementString("stimulussignaloutput", StimulusSignalOutput.ToString());
                bHasData = true;
            }
            if (!MaskingSignalOutput.IsEmptyValue())
            {
                stream.WriteElementString("maskingsignaloutput", MaskingSignalOutput.ToString());
                bHasData = true;
            }
            if (!StimulusPresentationType.IsEmptyValue())
            {
                stream.WriteElementString("stimuluspresentationtype", StimulusPresentationType.ToString());
                bHasData = true;
            }
            if (!MaskingPresentationType.IsEmptyValue())
            {
                stream.WriteElementString("maskingpresentationtype", MaskingPresentationType.ToString());
                bHasData = true;
            }
            if (StimulusPulseModulation != Constants.UndefInt)
            {
                stream.WriteElementString("stimuluspulsemodulation", StimulusPulseModulation);
                bHasData = true;
            }
            if (MaskingPulseModulation != Constants.UndefInt)
            {
                stream.WriteElementString("maskingpulsemodulation", MaskingPulseModulation);
                bHasData = true;
            }
            if (StimulusPulseCycle != Constants.UndefInt)
            {
                stream.WriteElementString("stimuluspulsecycle", StimulusPulseCycle);
                bHasData = true;
            }
            if (MaskingPulseCycle != Constants.UndefInt)
            {
                stream.WriteElementString("maskingpulsecycle", MaskingPulseCycle);
                bHasData = true;
            }
            if (StimulusAmplitudeModulation != Constants.UndefInt)
            {
                stream.WriteElementString("stimulusamplitudemodulation", StimulusAmplitudeModulation);
                bHasData = true;
            }
            if (MaskingAmplitudeModulation != Constants.UndefInt)
            {
                stream.WriteElementString("maskingamplitudemodulation", MaskingAmplitudeModulation);
                bHasData = true;
            }
            if (StimulusFrequencyModulation != Constants.UndefInt)
            {
                stream.WriteElementString("stimulusfrequencymodulation", StimulusFrequencyModulation);
                bHasData = true;
            }
            if (MaskingFrequencyModulation != Constants.UndefInt)
            {
                stream.WriteElementString("maskingfrequencymodulation", MaskingFrequencyModulation);
                bHasData = true;
            }
            if (StimulusOnTime != Constants.UndefInt)
            {
                stream.WriteElementString("stimulusontime", StimulusOnTime);
                bHasData = true;
            }
            if (MaskingOnTime != Constants.UndefInt)
            {
                stream.WriteElementString("maskingontime", MaskingOnTime);
                bHasData = true;
            }
            if (StimulusOffTime != Constants.UndefInt)
            {
                stream.WriteElementString("stimulusofftime", StimulusOffTime);
                bHasData = true;
            }
            if (MaskingOffTime != Constants.UndefInt)
            {
                stream.WriteElementString("maskingofftime", MaskingOffTime);
                bHasData = true;
            }
            if (StimulusSiSiParameter != Constants.UndefInt)
            {
                stream.WriteElementString("stimulussisiparameter", StimulusSiSiParameter);
                bHasData = true;
            }
            if (MaskingSiSiParameter != Constants.UndefInt)
            {
                stream.WriteElementString("maskingsisiparameter", MaskingSiSiParameter);
                bHasData = true;
            }
            if (!StimulusTransducerType.IsEmptyValue())
            {
                stream.WriteElementString("stimulustransducertype", StimulusTransducerType.ToString());
                bHasData = true;
            }
            if (!MaskingTransducerType.IsEmptyValue())
            {
                stream.WriteElementString("maskingtransducertype", MaskingTransducerType.ToString());
                bHasData = true;
            }
            if (!StimulusTransducerCalibrationStandard.IsEmptyValue())
            {
                stream.WriteElementString("stimulustransducercalibrationstandard", StimulusTransducerCalibrationStandard.ToString());
                bHasData = true;
            }
            if (!MaskingTransducerCalibrationStandard.IsEmptyValue())
            {
                stream.WriteElementString("maskingtransducercalibrationstandard", MaskingTransducerCalibrationStandard.ToString());
                bHasData = true;
            }
            if (!StimulusdBWeighting.IsEmptyValue())
            {
                stream.WriteElementString("stimulusdbweighting", StimulusdBWeighting.ToString());
                bHasData = true;
            }
            if (!MaskingdBWeighting.IsEmptyValue())
            {
                stream.WriteElementString("maskingdbweighting", MaskingdBWeighting.ToString());
                bHasData = true;
            }
            if (!HearingInstrument_1_Condition.IsEmptyValue())
            {
                stream.WriteElementString("hearinginstrument_1_condition", HearingInstrument_1_Condition.ToString());
                bHasData = true;
            }
            if (!HearingInstrument_2_Condition.IsEmptyValue())
            {
                stream.WriteElementString("hearinginstrument_2_condition", HearingInstrument_2_Condition.ToString());
                bHasData = true;
            }
            if (!SpeechThresholdType.IsEmptyValue())
            {
                stream.WriteElementString("speechthresholdtype", SpeechThresholdType.ToString());
                bHasData = true;
            }
            // A text is written only when it is neither null nor empty. An empty string is
            // therefore not kept and reads back as null, because Decode gets null from a missing
            // element.
            if (!string.IsNullOrEmpty(TransducerDescription))
            {
                stream.WriteElementString("transducerdescription", TransducerDescription);
                bHasData = true;
            }
            if (!string.IsNullOrEmpty(HearingInstrumentDescription))
            {
                stream.WriteElementString("hearinginstrumentdescription", HearingInstrumentDescription);
                bHasData = true;
            }
            if (!string.IsNullOrEmpty(AuxiliaryParameterDescription))
            {
                stream.WriteElementString("auxiliaryparameterdescription", AuxiliaryParameterDescription);
                bHasData = true;
            }
            if (!string.IsNullOrEmpty(WordListName))
            {
                stream.WriteElementString("wordlistname", WordListName);
                bHasData = true;
            }
            // True as soon as any one of the 39 checks above wrote an element; false means this
            // object added nothing to the stream.
            return bHasData;
        }

        /// <summary>
        /// Sets all 39 properties from the children of srcnode, so a value whose element is missing
        /// is reset rather than kept. A null srcnode returns before anything changes, and the
        /// object stays as it was.
        /// </summary>
        override public void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
            if (srcnode == null)
                return;
            // Enum elements go through Try2Parse on the element text. When the element is missing
            // or its text does not parse, the property falls back to that enum's Unknown member,
            // not to its previous value.
            StimulusSignalType = StimulusSignalType.Try2Parse(NoahXmlReader.getElementData(srcnode, "stimulussignaltype", nsmgr), out TSignalType vStimulusSignalType) ? vStimulusSignalType : TSignalType.Unknown;
            MaskingSignalType = MaskingSignalType.Try2Parse(NoahXmlReader.getElementData(srcnode, "maskingsignaltype", nsmgr), out TSignalType vMaskingSignalType) ? vMaskingSignalType : TSignalType.Unknown;
            // Short elements are read with Constants.UndefInt passed in, the same marker that
            // Encode skips, so a value left out on writing comes back as that marker.
            StimulusWarbleModulation = NoahXmlReader.getShortElement(srcnode, "stimuluswarblemodulation", nsmgr, Constants.UndefInt);
            MaskingWarbleModulation = NoahXmlReader.getShortElement(srcnode, "maskingwarblemodulation", nsmgr, Constants.UndefInt);
            StimulusWarbleModulationSize = NoahXmlReader.getShortElement(srcnode, "stimuluswarblemodulationsize", nsmgr, Constants.UndefInt);
            MaskingWarbleModulationSize = NoahXmlReader.getShortElement(srcnode, "maskingwarblemodulationsize", nsmgr, Constants.UndefInt);
            StimulusAuxiliary = StimulusAuxiliary.Try2Parse(NoahXmlReader.getElementData(srcnode, "stimulusauxiliary", nsmgr), out TAUXParm vStimulusAuxiliary) ? vStimulusAuxiliary : TAUXParm.Unknown;
            MaskingAuxiliary = MaskingAuxiliary.Try2Parse(NoahXmlReader.getElementData(srcnode, "maskingauxiliary", nsmgr), out TAUXParm vMaskingAuxiliary) ? vMaskingAuxiliary : TAUXParm.Unknown;
            StimulusSignalOutput = StimulusSignalOutput.Try2Parse(NoahXmlReader.getElementData(srcnode, "stimulussignaloutput", nsmgr), out TSignalOutput vStimulusSignalOutput) ? vStimulusSignalOutput : TSignalOutput.Unknown;
            MaskingSignalOutput = MaskingSignalOutput.Try2Parse(NoahXmlReader.getElementData(srcnode, "maskingsignaloutput", nsmgr), out TSignalOutput vMaskingSignalOutput) ? vMaskingSignalOutput : TSignalOutput.Unknown;
            StimulusPresentationType = StimulusPresentationType.Try2Parse(NoahXmlReader.getElementData(srcnode, "stimuluspresentationtype", nsmgr), out TPresentType vStimulusPresentationType) ? vStimulusPresentationType : TPresentType.Unknown;
            MaskingPresentationType = MaskingPresentationType.Try2Parse(NoahXmlReader.getElementData(srcnode, "maskingpresentationtype", nsmgr), out TPresentType vMaskingPresentationType) ? vMaskingPresentationType : TPresentType.Unknown;
            StimulusPulseModulation = NoahXmlReader.getShortElement(srcnode, "stimuluspulsemodulation", nsmgr, Constants.UndefInt);
            MaskingPulseModulation = NoahXmlReader.getShortElement(srcnode, "maskingpulsemodulation", nsmgr, Constants.UndefInt);
            StimulusPulseCycle = NoahXmlReader.getShortElement(srcnode, "stimuluspulsecycle", nsmgr, Constants.UndefInt);
            MaskingPulseCycle = NoahXmlReader.getShortElement(srcnode, "maskingpulsecycle", nsmgr, Constants.UndefInt);
            StimulusAmplitudeModulation = NoahXmlReader.getShortElement(srcnode, "stimulusamplitudemodulation", nsmgr, Constants.UndefInt);
            MaskingAmplitudeModulation = NoahXmlReader.getShortElement(srcnode, "maskingamplitudemodulation", nsmgr, Constants.UndefInt);
            StimulusFrequencyModulation = NoahXmlReader.getShortElement(srcnode, "stimulusfrequencymodulation", nsmgr, Constants.UndefInt);
            MaskingFrequencyModulation = NoahXmlReader.getShortElement(srcnode, "maskingfrequencymodulation", nsmgr, Constants.UndefInt);
            StimulusOnTime = NoahXmlReader.getShortElement(srcnode, "stimulusontime", nsmgr, Constants.UndefInt);
            MaskingOnTime = NoahXmlReader.getShortElement(srcnode, "maskingontime", nsmgr, Constants.UndefInt);
            StimulusOffTime = NoahXmlReader.getShortElement(srcnode, "stimulusofftime", nsmgr, Constants.UndefInt);
            MaskingOffTime = NoahXmlReader.getShortElement(srcnode, "maskingofftime", nsmgr, Constants.UndefInt);
            StimulusSiSiParameter = NoahXmlReader.getShortElement(srcnode, "stimulussisiparameter", nsmgr, Constants.UndefInt);
            MaskingSiSiParameter = NoahXmlReader.getShortElement(srcnode, "maskingsisiparameter", nsmgr, Constants.UndefInt);
            StimulusTransducerType = StimulusTransducerType.Try2Parse(NoahXmlReader.getElementData(srcnode, "stimulustransducertype", nsmgr), out TTransType vStimulusTransducerType) ? vStimulusTransducerType : TTransType.Unknown;
            MaskingTransducerType = MaskingTransducerType.Try2Parse(NoahXmlReader.getElementData(srcnode, "maskingtransducertype", nsmgr), out TTransType vMaskingTransducerType) ? vMaskingTransducerType : TTransType.Unknown;
            StimulusTransducerCalibrationStandard = StimulusTransducerCalibrationStandard.Try2Parse(NoahXmlReader.getElementData(srcnode, "stimulustransducercalibrationstandard", nsmgr), out TTransCalStand vStimulusTransducerCalibrationStandard) ? vStimulusTransducerCalibrationStandard : TTransCalStand.Unknown;
            MaskingTransducerCalibrationStandard = MaskingTransducerCalibrationStandard.Try2Parse(NoahXmlReader.getElementData(srcnode, "maskingtransducercalibrationstandard", nsmgr), out TTransCalStand vMaskingTransducerCalibrationStandard) ? vMaskingTransducerCalibrationStandard : TTransCalStand.Unknown;
            StimulusdBWeighting = StimulusdBWeighting.Try2Parse(NoahXmlReader.getElementData(srcnode, "stimulusdbweighting", nsmgr), out TdBWeighting vStimulusdBWeighting) ? vStimulusdBWeighting : TdBWeighting.Unknown;
            MaskingdBWeighting = MaskingdBWeighting.Try2Parse(NoahXmlReader.getElementData(srcnode, "maskingdbweighting", nsmgr), out TdBWeighting vMaskingdBWeighting) ? vMaskingdBWeighting : TdBWeighting.Unknown;
            // The two hearing-instrument conditions fall back to THICondition.Unknown
            // independently: a missing element for instrument 1 does not affect instrument 2.
            HearingInstrument_1_Condition = HearingInstrument_1_Condition.Try2Parse(NoahXmlReader.getElementData(srcnode, "hearinginstrument_1_condition", nsmgr), out THICondition vHearingInstrument_1_Condition) ? vHearingInstrument_1_Condition : THICondition.Unknown;
            HearingInstrument_2_Condition = HearingInstrument_2_Condition.Try2Parse(NoahXmlReader.getElementData(srcnode, "hearinginstrument_2_condition", nsmgr), out THICondition vHearingInstrument_2_Condition) ? vHearingInstrument_2_Condition : THICondition.Unknown;
            SpeechThresholdType = SpeechThresholdType.Try2Parse(NoahXmlReader.getElementData(srcnode, "speechthresholdtype", nsmgr), out TSpeechThresholdType vSpeechThresholdType) ? vSpeechThresholdType : TSpeechThresholdType.Unknown;
            // Texts take the element's InnerText as it is, without trimming, and are null when the
            // element is absent.
            TransducerDescription = srcnode.SelectSingleNode("transducerdescription", nsmgr)?.InnerText;
            HearingInstrumentDescription = srcnode.SelectSingleNode("hearinginstrumentdescription", nsmgr)?.InnerText;
            AuxiliaryParameterDescription = srcnode.SelectSingleNode("auxiliaryparameterdescription", nsmgr)?.InnerText;
            WordListName = srcnode.SelectSingleNode("wordlistname", nsmgr)?.InnerText;
        }
    }
}
