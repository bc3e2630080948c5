namespace Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PRIVEVEXRemStandard
    {

        private PRIVEVEXRemStandardRealEarData realEarDataField;

        private byte[] privateREMField;

        private string versionField;

        private bool validatedByNOAHField;

        private bool validatedByNOAHFieldSpecified;

        private string convertedFromDataStandardField;

        public PRIVEVEXRemStandard() {
            this.versionField = "REM_STANDARD_VERSION";
        }

        public PRIVEVEXRemStandardRealEarData RealEarData {
            get {
                return this.realEarDataField;
            }
            set {
                this.realEarDataField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] PrivateREM {
            get {
                return this.privateREMField;
            }
            set {
                this.privateREMField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ValidatedByNOAH {
            get {
                return this.validatedByNOAHField;
            }
            set {
                this.validatedByNOAHField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValidatedByNOAHSpecified {
            get {
                return this.validatedByNOAHFieldSpecified;
            }
            set {
                this.validatedByNOAHFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string ConvertedFromDataStandard {
            get {
                return this.convertedFromDataStandardField;
            }
            set {
                this.convertedFromDataStandardField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PRIVEVEXRemStandardRealEarData
    {

        private FullTargetCurve[] targetsField;

        private FrequencyMeasurement realEarUnaidedResponseField;

        private FrequencyMeasurement realEarOccludedResponseField;

        private FrequencyMeasurement[] realEarInsertionResponseField;

        private FrequencyMeasurement[] realEarAidedResponseField;

        private InputOutputMeasurement[] inputOutputMeasurementField;

        private HarmonicDistortionMeasurementCurve[] totalHarmonicDistortionMeasurementField;

        private OcclusionEffects[] occlusionMeasurementField;

        private RealEarCouplerDifference realEarCouplerField;

        [System.Xml.Serialization.XmlElementAttribute("Targets")]
        public FullTargetCurve[] Targets
        {
            get
            {
                return this.targetsField;
            }
            set
            {
                this.targetsField = value;
            }
        }

        public FrequencyMeasurement RealEarUnaidedResponse {
            get {
                return this.realEarUnaidedResponseField;
            }
            set {
                this.realEarUnaidedResponseField = value;
            }
        }

        public FrequencyMeasurement RealEarOccludedResponse {
            get {
                return this.realEarOccludedResponseField;
            }
            set {
                this.realEarOccludedResponseField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RealEarInsertionResponse")]
        public FrequencyMeasurement[] RealEarInsertionResponse {
            get {
                return this.realEarInsertionResponseField;
            }
            set {
                this.realEarInsertionResponseField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RealEarAidedResponse")]
        public FrequencyMeasurement[] RealEarAidedResponse {
            get {
                return this.realEarAidedResponseField;
            }
            set {
                this.realEarAidedResponseField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("InputOutputMeasurement")]
        public InputOutputMeasurement[] InputOutputMeasurement {
            get {
                return this.inputOutputMeasurementField;
            }
            set {
                this.inputOutputMeasurementField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("TotalHarmonicDistortionMeasurement")]
        public HarmonicDistortionMeasurementCurve[] TotalHarmonicDistortionMeasurement {
            get {
                return this.totalHarmonicDistortionMeasurementField;
            }
            set {
                this.totalHarmonicDistortionMeasurementField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("OcclusionMeasurement")]
        public OcclusionEffects[] OcclusionMeasurement {
            get {
                return this.occlusionMeasurementField;
            }
            set {
                this.occlusionMeasurementField = value;
            }
        }

        public RealEarCouplerDifference RealEarCoupler {
            get {
                return this.realEarCouplerField;
            }
            set {
                this.realEarCouplerField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FullTargetCurve
    {

        private string manufacturersCodeField;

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

        private decimal signalLevelField;

        private bool signalLevelFieldSpecified;

        private TargetPoint[] targetField;

        private string ruleNameField;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string ManufacturersCode {
            get {
                return this.manufacturersCodeField;
            }
            set {
                this.manufacturersCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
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

        [System.Xml.Serialization.XmlElementAttribute("Target")]
        public TargetPoint[] Target {
            get {
                return this.targetField;
            }
            set {
                this.targetField = value;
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

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TargetPoint
    {

        private string targetFrequencyField;

        private decimal targetGainField;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string TargetFrequency {
            get {
                return this.targetFrequencyField;
            }
            set {
                this.targetFrequencyField = value;
            }
        }

        public decimal TargetGain {
            get {
                return this.targetGainField;
            }
            set {
                this.targetGainField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RealEarCouplerDifference
    {

        private MeasurementConditions measurementConditionsField;

        private FrequencyMeasurementPoint[] rECDField;

        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RECD")]
        public FrequencyMeasurementPoint[] RECD {
            get {
                return this.rECDField;
            }
            set {
                this.rECDField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MeasurementConditions
    {

        private string manufacturerCodeField;

        private string devTypeCodeField;

        private SignalType signalTypeField;

        private SignalOutputType signalOutputField;

        private decimal signalLevelField;

        private bool signalLevelFieldSpecified;

        private string signalFrequencyField;

        private BatteryType batteryTypeField;

        private bool batteryTypeFieldSpecified;

        private BatteryPillType batteryPillTypeField;

        private bool batteryPillTypeFieldSpecified;

        private decimal batteryVoltageField;

        private bool batteryVoltageFieldSpecified;

        private decimal batteryImpedanceField;

        private bool batteryImpedanceFieldSpecified;

        private bool useRealEarCouplerField;

        private MeasurementMode measurementModeField;

        private bool measurementModeFieldSpecified;

        private MeasurementIdentification measurementIdentificationField;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string ManufacturerCode {
            get {
                return this.manufacturerCodeField;
            }
            set {
                this.manufacturerCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string DevTypeCode {
            get {
                return this.devTypeCodeField;
            }
            set {
                this.devTypeCodeField = value;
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

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string SignalFrequency {
            get {
                return this.signalFrequencyField;
            }
            set {
                this.signalFrequencyField = value;
            }
        }

        public BatteryType BatteryType {
            get {
                return this.batteryTypeField;
            }
            set {
                this.batteryTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BatteryTypeSpecified {
            get {
                return this.batteryTypeFieldSpecified;
            }
            set {
                this.batteryTypeFieldSpecified = value;
            }
        }

        public BatteryPillType BatteryPillType {
            get {
                return this.batteryPillTypeField;
            }
            set {
                this.batteryPillTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BatteryPillTypeSpecified {
            get {
                return this.batteryPillTypeFieldSpecified;
            }
            set {
                this.batteryPillTypeFieldSpecified = value;
            }
        }

        public decimal BatteryVoltage {
            get {
                return this.batteryVoltageField;
            }
            set {
                this.batteryVoltageField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BatteryVoltageSpecified {
            get {
                return this.batteryVoltageFieldSpecified;
            }
            set {
                this.batteryVoltageFieldSpecified = value;
            }
        }

        public decimal BatteryImpedance {
            get {
                return this.batteryImpedanceField;
            }
            set {
                this.batteryImpedanceField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BatteryImpedanceSpecified {
            get {
                return this.batteryImpedanceFieldSpecified;
            }
            set {
                this.batteryImpedanceFieldSpecified = value;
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
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FrequencyMeasurementPoint
    {

        private string frequencyField;

        private decimal inputField;

        private decimal outputField;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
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

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OcclusionEffects
    {

        private MeasurementConditions measurementConditionsField;

        private FrequencyMeasurementPoint[] rEURField;

        private FrequencyMeasurementPoint[] rEORField;

        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("REUR")]
        public FrequencyMeasurementPoint[] REUR {
            get {
                return this.rEURField;
            }
            set {
                this.rEURField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("REOR")]
        public FrequencyMeasurementPoint[] REOR {
            get {
                return this.rEORField;
            }
            set {
                this.rEORField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class HarmonicDistortionPoint
    {

        private string frequencyField;

        private decimal inputField;

        private decimal fx1Field;

        private decimal fx2Field;

        private decimal fx3Field;

        private decimal thirdHDField;

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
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

        public decimal Fx1 {
            get {
                return this.fx1Field;
            }
            set {
                this.fx1Field = value;
            }
        }

        public decimal Fx2 {
            get {
                return this.fx2Field;
            }
            set {
                this.fx2Field = value;
            }
        }

        public decimal Fx3 {
            get {
                return this.fx3Field;
            }
            set {
                this.fx3Field = value;
            }
        }

        public decimal ThirdHD {
            get {
                return this.thirdHDField;
            }
            set {
                this.thirdHDField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class HarmonicDistortionMeasurementCurve
    {

        private MeasurementConditions measurementConditionsField;

        private HarmonicDistortionPoint[] pointField;

        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Point")]
        public HarmonicDistortionPoint[] Point {
            get {
                return this.pointField;
            }
            set {
                this.pointField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InputOutputPoint
    {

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

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InputOutputMeasurement
    {

        private MeasurementConditions measurementConditionsField;

        private InputOutputPoint[] pointField;

        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Point")]
        public InputOutputPoint[] Point {
            get {
                return this.pointField;
            }
            set {
                this.pointField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FrequencyMeasurement
    {

        private MeasurementConditions measurementConditionsField;

        private FrequencyMeasurementPoint[] pointField;

        public MeasurementConditions MeasurementConditions {
            get {
                return this.measurementConditionsField;
            }
            set {
                this.measurementConditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Point")]
        public FrequencyMeasurementPoint[] Point {
            get {
                return this.pointField;
            }
            set {
                this.pointField = value;
            }
        }
    }
}
