/*
 * Enumerations for the real-ear measurement XML; each is serializable and placed in one XML
 * namespace by its XmlType attribute. Their members have implicit values counting from 0, in the
 * same order and with the same names as the short-based codes in TEnums, so a value keeps its
 * meaning when it is cast between the two sets. XmlSerializer writes and reads a member by name,
 * so renaming a member changes the XML text, and text that names no member fails to deserialize.
 */
namespace Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum SignalType
    {
        /// <summary>
        /// Because it comes first, Undefined is 0, so a new or unset field of any of these types
        /// reads as Undefined.
        /// </summary>
        Undefined,

        Tone,

        Warble,

        NarrNoise,

        WhiteNoise,

        PinkNoise,

        SpeechNoise,

        TwoTone,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum SignalOutputType
    {
        Undefined,

        InternalBox,

        ExternalBox,

        FreeField,

        InternalBoxCoil,

        ExternalBoxCoil,

        FreeFieldInductionCoil,

        AirConduction,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum MeasurementMode
    {
        Undefined,

        Sweep,

        FastFourierTransform,

        TimeMeasurement,

        Battery,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum MeasurementIdentification
    {
        Undefined,

        Audiometry,

        UnaidedResponse,

        OccludedResponse,

        InsertionResponseCompensated,

        AidedResponse,

        InputOutput,

        HarmonicDistortion,

        OcclusionEffect,

        RealEarToCouplerDifference,

        XSPL90,

        FrequencyResponse,

        InsertionResponseUncompensated,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum FittingRule
    {
        Undefined,

        POGO,

        POGOII,

        NAL,

        NALProf,

        Berger,

        HalfGain,

        ThirdGain,

        DSL,

        LIBBY,

        Byrne,

        CoxMSU,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum CouplerType
    {
        Undefined,

        RealEar,

        Coupler711,

        Coupler2cc,

        FreiburgerConicalCoupler,

        FreiburgerConicalChildrenCoupler,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum HearingInstrumentType
    {
        /// <summary>
        /// There are four members after Undefined here. The 501 HearingInstrumentType names them
        /// differently and adds two more, so only BTE and ITC match that type by name.
        /// </summary>
        Undefined,

        BTE,

        ITC,

        MITC,

        Body,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum BatteryType
    {
        /// <summary>
        /// This is the only member, so any other numeric value cast to this type has no name for
        /// XmlSerializer to write.
        /// </summary>
        Undefined,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar")]
    public enum BatteryPillType
    {
        Undefined,
    }
}
