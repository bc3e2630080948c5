using System;

namespace Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard501
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class MeasurementConditions {
        private string manufacturerCodeField;
        
        private string deviceTypeCodeField;
        
        private SignalType signalTypeField;
        
        private SignalOutputType signalOutputField;
        
        private decimal signalLevelField;
        
        private bool signalLevelFieldSpecified;
        
        private string signalFrequencyField;
        
        private string stimulusDurationField;
        
        private string percent1Field;
        
        private string percent2Field;
        
        private string percent3Field;
        
        private bool useRealEarCouplerField;
        
        private CouplerType couplerTypeField;
        
        private bool couplerTypeFieldSpecified;
        
        private CouplerAdapter couplerAdapterField;
        
        private bool couplerAdapterFieldSpecified;
        
        private RECDOrigin rECDOriginField;
        
        private bool rECDOriginFieldSpecified;
        
        private EarPiece earPieceField;
        
        private bool earPieceFieldSpecified;
        
        private TransducerType transducerTypeField;
        
        private bool transducerTypeFieldSpecified;
        
        private string transducerIDField;

        private string freeFieldAngleField;
        
        private HearingInstrumentType hearingInstrumentTypeField;
        
        private bool hearingInstrumentTypeFieldSpecified;
        
        private ReferenceMicrophonePosition referenceMicrophonePositionField;
        
        private bool referenceMicrophonePositionFieldSpecified;
        
        private UnaidedOrigin unaidedOriginField;
        
        private bool unaidedOriginFieldSpecified;
        
        private System.DateTime measurementDateField;
        
        private bool measurementDateFieldSpecified;
        
        private MeasurementMode measurementModeField;
        
        private bool measurementModeFieldSpecified;
        
        private MeasurementIdentification measurementIdentificationField;
        
        private MeasurementResolution measurementResolutionField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ManufacturerCode {
            get {
                return this.manufacturerCodeField;
            }
            set {
                this.manufacturerCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string DeviceTypeCode {
            get {
                return this.deviceTypeCodeField;
            }
            set {
                this.deviceTypeCodeField = value;
            }
        }
        
        public SignalType SignalType {
            get {
                return this.signalTypeField;
            }
            set {
                this.signalTypeField = value;
            }
        }
        
        public SignalOutputType SignalOutput {
            get {
                return this.signalOutputField;
            }
            set {
                this.signalOutputField = value;
            }
        }
        
        public decimal SignalLevel {
            get {
                return this.signalLevelField;
            }
            set {
                this.signalLevelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SignalLevelSpecified {
            get {
                return this.signalLevelFieldSpecified;
            }
            set {
                this.signalLevelFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SignalFrequency {
            get {
                return this.signalFrequencyField;
            }
            set {
                this.signalFrequencyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string StimulusDuration {
            get {
                return this.stimulusDurationField;
            }
            set {
                this.stimulusDurationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Percent1 {
            get {
                return this.percent1Field;
            }
            set {
                this.percent1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Percent2 {
            get {
                return this.percent2Field;
            }
            set {
                this.percent2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Percent3 {
            get {
                return this.percent3Field;
            }
            set {
                this.percent3Field = value;
            }
        }
        
        public bool UseRealEarCoupler {
            get {
                return this.useRealEarCouplerField;
            }
            set {
                this.useRealEarCouplerField = value;
            }
        }
        
        public CouplerType CouplerType {
            get {
                return this.couplerTypeField;
            }
            set {
                this.couplerTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CouplerTypeSpecified {
            get {
                return this.couplerTypeFieldSpecified;
            }
            set {
                this.couplerTypeFieldSpecified = value;
            }
        }
        
        public CouplerAdapter CouplerAdapter {
            get {
                return this.couplerAdapterField;
            }
            set {
                this.couplerAdapterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CouplerAdapterSpecified {
            get {
                return this.couplerAdapterFieldSpecified;
            }
            set {
                this.couplerAdapterFieldSpecified = value;
            }
        }
        
        public RECDOrigin RECDOrigin {
            get {
                return this.rECDOriginField;
            }
            set {
                this.rECDOriginField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RECDOriginSpecified {
            get {
                return this.rECDOriginFieldSpecified;
            }
            set {
                this.rECDOriginFieldSpecified = value;
            }
        }
        
        public EarPiece EarPiece {
            get {
                return this.earPieceField;
            }
            set {
                this.earPieceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EarPieceSpecified {
            get {
                return this.earPieceFieldSpecified;
            }
            set {
                this.earPieceFieldSpecified = value;
            }
        }
        
        public TransducerType TransducerType {
            get {
                return this.transducerTypeField;
            }
            set {
                this.transducerTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransducerTypeSpecified {
            get {
                return this.transducerTypeFieldSpecified;
            }
            set {
                this.transducerTypeFieldSpecified = value;
            }
        }
        
        public string TransducerID {
            get {
                return this.transducerIDField;
            }
            set {
                this.transducerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string FreeFieldAngle {
            get {
                return this.freeFieldAngleField;
            }
            set {
                this.freeFieldAngleField = value;
            }
        }
        
        public HearingInstrumentType HearingInstrumentType {
            get {
                return this.hearingInstrumentTypeField;
            }
            set {
                this.hearingInstrumentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HearingInstrumentTypeSpecified {
            get {
                return this.hearingInstrumentTypeFieldSpecified;
            }
            set {
                this.hearingInstrumentTypeFieldSpecified = value;
            }
        }
        
        public ReferenceMicrophonePosition ReferenceMicrophonePosition {
            get {
                return this.referenceMicrophonePositionField;
            }
            set {
                this.referenceMicrophonePositionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReferenceMicrophonePositionSpecified {
            get {
                return this.referenceMicrophonePositionFieldSpecified;
            }
            set {
                this.referenceMicrophonePositionFieldSpecified = value;
            }
        }
        
        public UnaidedOrigin UnaidedOrigin {
            get {
                return this.unaidedOriginField;
            }
            set {
                this.unaidedOriginField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnaidedOriginSpecified {
            get {
                return this.unaidedOriginFieldSpecified;
            }
            set {
                this.unaidedOriginFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime MeasurementDate {
            get {
                return this.measurementDateField;
            }
            set {
                this.measurementDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MeasurementDateSpecified {
            get {
                return this.measurementDateFieldSpecified;
            }
            set {
                this.measurementDateFieldSpecified = value;
            }
        }
        
        public MeasurementMode MeasurementMode {
            get {
                return this.measurementModeField;
            }
            set {
                this.measurementModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MeasurementModeSpecified {
            get {
                return this.measurementModeFieldSpecified;
            }
            set {
                this.measurementModeFieldSpecified = value;
            }
        }
        
        public MeasurementIdentification MeasurementIdentification {
            get {
                return this.measurementIdentificationField;
            }
            set {
                this.measurementIdentificationField = value;
            }
        }
        
        public MeasurementResolution MeasurementResolution {
            get {
                return this.measurementResolutionField;
            }
            set {
                this.measurementResolutionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class RealEarCouplerDifference {
        
        private MeasurementConditions measurementConditionsField;
        
        private MeasurementPointIO[] earField;
        
        private MeasurementPointIO[] couplerField;
        
        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Ear")]
        public MeasurementPointIO[] Ear {
            get {
                return this.earField;
            }
            set {
                this.earField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Coupler")]
        public MeasurementPointIO[] Coupler {
            get {
                return this.couplerField;
            }
            set {
                this.couplerField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class MeasurementPointIO {
        
        private string frequencyField;
        
        private decimal inputField;
        
        private decimal outputField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
        
        public decimal Input {
            get {
                return this.inputField;
            }
            set {
                this.inputField = value;
            }
        }
        
        public decimal Output {
            get {
                return this.outputField;
            }
            set {
                this.outputField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class OcclusionEffects {
        
        private MeasurementConditions measurementConditionsField;
        
        private MeasurementPointIO[] openField;
        
        private MeasurementPointIO[] occludedField;
        
        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Open")]
        public MeasurementPointIO[] Open {
            get {
                return this.openField;
            }
            set {
                this.openField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Occluded")]
        public MeasurementPointIO[] Occluded {
            get {
                return this.occludedField;
            }
            set {
                this.occludedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class InputOutputMeasurement {
        
        private MeasurementConditions measurementConditionsField;
        
        private InputOutputMeasurementPoint[] pointsField;
        
        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public InputOutputMeasurementPoint[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class InputOutputMeasurementPoint {
        
        private decimal inputField;
        
        private decimal outputField;
        
        public decimal Input {
            get {
                return this.inputField;
            }
            set {
                this.inputField = value;
            }
        }
        
        public decimal Output {
            get {
                return this.outputField;
            }
            set {
                this.outputField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class TargetPoint {
        
        private string frequencyField;
        
        private decimal stimulusField;
        
        private decimal responseField;
        
        private decimal aidedGainField;
        
        private bool aidedGainFieldSpecified;
        
        private decimal insertionGainField;
        
        private bool insertionGainFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
        
        public decimal Stimulus {
            get {
                return this.stimulusField;
            }
            set {
                this.stimulusField = value;
            }
        }
        
        public decimal Response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
        
        public decimal AidedGain {
            get {
                return this.aidedGainField;
            }
            set {
                this.aidedGainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AidedGainSpecified {
            get {
                return this.aidedGainFieldSpecified;
            }
            set {
                this.aidedGainFieldSpecified = value;
            }
        }
        
        public decimal InsertionGain {
            get {
                return this.insertionGainField;
            }
            set {
                this.insertionGainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InsertionGainSpecified {
            get {
                return this.insertionGainFieldSpecified;
            }
            set {
                this.insertionGainFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class TargetConditions {
        
        private string manufacturerCodeField;
        
        private string deviceTypeCodeField;
        
        private FittingRule fittingRuleField;
        
        private HearingInstrumentType hearingInstrumentTypeField;
        
        private bool hearingInstrumentTypeFieldSpecified;
        
        private decimal ventCanalDiameterField;
        
        private bool ventCanalDiameterFieldSpecified;
        
        private decimal ventCanalLengthField;
        
        private bool ventCanalLengthFieldSpecified;
        
        private decimal reserveGainField;
        
        private bool reserveGainFieldSpecified;
        
        private CouplerType couplerTypeField;
        
        private bool couplerTypeFieldSpecified;
        
        private decimal signalLevelField;
        
        private bool signalLevelFieldSpecified;
        
        private string ruleNameField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ManufacturerCode {
            get {
                return this.manufacturerCodeField;
            }
            set {
                this.manufacturerCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string DeviceTypeCode {
            get {
                return this.deviceTypeCodeField;
            }
            set {
                this.deviceTypeCodeField = value;
            }
        }
        
        public FittingRule FittingRule {
            get {
                return this.fittingRuleField;
            }
            set {
                this.fittingRuleField = value;
            }
        }
        
        public HearingInstrumentType HearingInstrumentType {
            get {
                return this.hearingInstrumentTypeField;
            }
            set {
                this.hearingInstrumentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HearingInstrumentTypeSpecified {
            get {
                return this.hearingInstrumentTypeFieldSpecified;
            }
            set {
                this.hearingInstrumentTypeFieldSpecified = value;
            }
        }
        
        public decimal VentCanalDiameter {
            get {
                return this.ventCanalDiameterField;
            }
            set {
                this.ventCanalDiameterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VentCanalDiameterSpecified {
            get {
                return this.ventCanalDiameterFieldSpecified;
            }
            set {
                this.ventCanalDiameterFieldSpecified = value;
            }
        }
        
        public decimal VentCanalLength {
            get {
                return this.ventCanalLengthField;
            }
            set {
                this.ventCanalLengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VentCanalLengthSpecified {
            get {
                return this.ventCanalLengthFieldSpecified;
            }
            set {
                this.ventCanalLengthFieldSpecified = value;
            }
        }
        
        public decimal ReserveGain {
            get {
                return this.reserveGainField;
            }
            set {
                this.reserveGainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReserveGainSpecified {
            get {
                return this.reserveGainFieldSpecified;
            }
            set {
                this.reserveGainFieldSpecified = value;
            }
        }
        
        public CouplerType CouplerType {
            get {
                return this.couplerTypeField;
            }
            set {
                this.couplerTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CouplerTypeSpecified {
            get {
                return this.couplerTypeFieldSpecified;
            }
            set {
                this.couplerTypeFieldSpecified = value;
            }
        }
        
        public decimal SignalLevel {
            get {
                return this.signalLevelField;
            }
            set {
                this.signalLevelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SignalLevelSpecified {
            get {
                return this.signalLevelFieldSpecified;
            }
            set {
                this.signalLevelFieldSpecified = value;
            }
        }
        
        public string RuleName {
            get {
                return this.ruleNameField;
            }
            set {
                this.ruleNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class TargetCurve {
        
        private TargetConditions targetConditionsField;
        
        private TargetPoint[] targetField;
        
        public TargetConditions TargetConditions {
            get {
                return this.targetConditionsField;
            }
            set {
                this.targetConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Target")]
        public TargetPoint[] Target {
            get {
                return this.targetField;
            }
            set {
                this.targetField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class MeasurementPointInsertionGain {
        
        private string frequencyField;
        
        private decimal inputField;
        
        private decimal outputField;
        
        private decimal percentile1Field;
        
        private bool percentile1FieldSpecified;
        
        private decimal percentile2Field;
        
        private bool percentile2FieldSpecified;
        
        private decimal percentile3Field;
        
        private bool percentile3FieldSpecified;
        
        private decimal insertionGainField;
        
        private bool insertionGainFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
        
        public decimal Input {
            get {
                return this.inputField;
            }
            set {
                this.inputField = value;
            }
        }
        
        public decimal Output {
            get {
                return this.outputField;
            }
            set {
                this.outputField = value;
            }
        }
        
        public decimal Percentile1 {
            get {
                return this.percentile1Field;
            }
            set {
                this.percentile1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Percentile1Specified {
            get {
                return this.percentile1FieldSpecified;
            }
            set {
                this.percentile1FieldSpecified = value;
            }
        }
        
        public decimal Percentile2 {
            get {
                return this.percentile2Field;
            }
            set {
                this.percentile2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Percentile2Specified {
            get {
                return this.percentile2FieldSpecified;
            }
            set {
                this.percentile2FieldSpecified = value;
            }
        }
        
        public decimal Percentile3 {
            get {
                return this.percentile3Field;
            }
            set {
                this.percentile3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Percentile3Specified {
            get {
                return this.percentile3FieldSpecified;
            }
            set {
                this.percentile3FieldSpecified = value;
            }
        }
        
        public decimal InsertionGain {
            get {
                return this.insertionGainField;
            }
            set {
                this.insertionGainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InsertionGainSpecified {
            get {
                return this.insertionGainFieldSpecified;
            }
            set {
                this.insertionGainFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class FrequencyMeasurementAided {
        
        private MeasurementConditions measurementConditionsField;
        
        private MeasurementPointInsertionGain[] pointsField;
        
        private TargetCurve targetsField;
        
        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public MeasurementPointInsertionGain[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
        
        public TargetCurve Targets {
            get {
                return this.targetsField;
            }
            set {
                this.targetsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class RealEarCouplerDifferenceApplied {
        
        private MeasurementConditions measurementConditionsField;
        
        private MeasurementPointGain[] pointsField;
        
        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public MeasurementPointGain[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class MeasurementPointGain {
        
        private string frequencyField;
        
        private decimal gainField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
        
        public decimal Gain {
            get {
                return this.gainField;
            }
            set {
                this.gainField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class UnaidedMeasurementApplied {
        
        private MeasurementConditions measurementConditionsField;
        
        private MeasurementPointGain[] pointsField;
        
        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public MeasurementPointGain[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class AidedMeasurement {
        
        private UnaidedMeasurementApplied appliedUnaidedField;
        
        private RealEarCouplerDifferenceApplied appliedRECDField;
        
        private FrequencyMeasurementAided[] aidedField;
        
        public UnaidedMeasurementApplied AppliedUnaided {
            get {
                return this.appliedUnaidedField;
            }
            set {
                this.appliedUnaidedField = value;
            }
        }
        
        public RealEarCouplerDifferenceApplied AppliedRECD {
            get {
                return this.appliedRECDField;
            }
            set {
                this.appliedRECDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Aided")]
        public FrequencyMeasurementAided[] Aided {
            get {
                return this.aidedField;
            }
            set {
                this.aidedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class OccludedMeasurement {
        
        private MeasurementConditions measurementConditionsField;
        
        private MeasurementPointPercentile[] pointsField;
        
        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Points")]
        public MeasurementPointPercentile[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.privevex.com/Measurement/RealEar/501")]
    public class MeasurementPointPercentile {
        
        private string frequencyField;
        
        private decimal inputField;
        
        private decimal outputField;
        
        private decimal percentile1Field;
        
        private bool percentile1FieldSpecified;
        
        private decimal percentile2Field;
        
        private bool percentile2FieldSpecified;
        
        private decimal percentile3Field;
        
        private bool percentile3FieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Frequency {
            get {
                return this.frequencyField;
            }
            set {
                this.frequencyField = value;
            }
        }
        
        public decimal Input {
            get {
                return this.inputField;
            }
            set {
                this.inputField = value;
            }
        }
        
        public decimal Output {
            get {
                return this.outputField;
            }
            set {
                this.outputField = value;
            }
        }
        
        public decimal Percentile1 {
            get {
                return this.percentile1Field;
            }
            set {
                this.percentile1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Percentile1Specified {
            get {
                return this.percentile1FieldSpecified;
            }
            set {
                this.percentile1FieldSpecified = value;
            }
        }
        
        public decimal Percentile2 {
            get {
                return this.percentile2Field;
            }
            set {
                this.percentile2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Percentile2Specified {
            get {
                return this.percentile2FieldSpecified;
            }
            set {
                this.percentile2FieldSpecified = value;
            }
        }
        
        public decimal Percentile3 {
            get {
                return this.percentile3Field;
            }
            set {
                this.percentile3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Percentile3Specified {
            get {
                return this.percentile3FieldSpecified;
            }
            set {
                this.percentile3FieldSpecified = value;
            }
        }
    }
}
