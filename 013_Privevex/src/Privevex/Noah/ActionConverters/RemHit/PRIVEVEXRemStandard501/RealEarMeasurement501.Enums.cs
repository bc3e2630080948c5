/*
 * Enumerations for the 501 real-ear measurement XML, in an XML namespace of their own, so the same
 * type names produce elements in a different namespace from the 500 types. The first six types
 * repeat the 500 members and their order, and so the TEnums codes as well. HearingInstrumentType
 * renames members and adds new ones. The last seven types hold only an Undefined member.
 */
namespace Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard501
{
    /// <summary>
    /// This type has the same members and order as the 500 SignalType, so converting between the
    /// two by number or by name gives the same member.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum SignalType
    {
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum MeasurementMode
    {
        Undefined,

        Sweep,

        FastFourierTransform,

        TimeMeasurement,

        Battery,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum HearingInstrumentType
    {
        /// <summary>
        /// Position 0 is named Unknown, not Undefined as in every other type here, so XML that
        /// names Undefined for this type fails to deserialize.
        /// </summary>
        Unknown,

        BTE,

        ITC,

        /// <summary>
        /// MC and BodyWorn hold the numbers 3 and 4 that MITC and Body have in the 500 type and in
        /// THIType. A conversion by number pairs them, but a conversion by name finds no match.
        /// </summary>
        MC,

        BodyWorn,

        /// <summary>
        /// FullShell (5) and HalfShell (6) have no counterpart in the 500 type or in THIType, so a
        /// numeric cast of either into those types gives a value with no name.
        /// </summary>
        FullShell,

        HalfShell,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum UnaidedOrigin
    {
        /// <summary>
        /// This is the only member, so the XML can name no other value for this type.
        /// </summary>
        Undefined,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum TransducerType
    {
        Undefined,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum ReferenceMicrophonePosition
    {
        Undefined,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum RECDOrigin
    {
        Undefined,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum MeasurementResolution
    {
        Undefined,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum EarPiece
    {
        Undefined,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.privevex.com/Measurement/RealEar/501")]
    public enum CouplerAdapter
    {
        /// <summary>
        /// Like the six types above it, this type has only Undefined, the default 0 of an unset
        /// field.
        /// </summary>
        Undefined,
    }
}
