/*
 * Short-based codes of binary record fields, with explicit values so that a code read from a
 * record maps to the same member however the list is ordered. Their members and values match the
 * implicit values of the 500 XML enums position for position, which lets a cast carry a field
 * between the two.
 */
namespace Privevex.Noah.ActionConverters.RemHit
{
    // Codes of the binary REM and HIT records (formats 100 and 200). Undefined (0) is the code of
    // a field that holds no value; the XML of format 500 carries the member names.

    public enum TSignalType : short
    {
        Undefined = 0,
        Tone = 1,
        Warble = 2,
        NarrNoise = 3,
        WhiteNoise = 4,
        PinkNoise = 5,
        SpeechNoise = 6,
        TwoTone = 7,
    }

    public enum TSignalOutput : short
    {
        Undefined = 0,
        InternalBox = 1,
        ExternalBox = 2,
        FreeField = 3,
        InternalBoxCoil = 4,
        ExternalBoxCoil = 5,
        FreeFieldInductionCoil = 6,
        AirConduction = 7,
    }

    /// <summary>
    /// Only Undefined is named here; any other code read from a record is still a valid short value
    /// of this type, but it has no name.
    /// </summary>
    public enum TBattType : short
    {
        Undefined = 0,
    }

    public enum TBattPill : short
    {
        Undefined = 0,
    }

    public enum TMeasMode : short
    {
        Undefined = 0,
        Sweep = 1,
        FastFourierTransform = 2,
        TimeMeasurement = 3,
        Battery = 4,
    }

    public enum TMeasurement : short
    {
        Undefined = 0,
        Audiometry = 1,
        UnaidedResponse = 2,
        OccludedResponse = 3,
        InsertionResponseCompensated = 4,
        AidedResponse = 5,
        InputOutput = 6,
        HarmonicDistortion = 7,
        OcclusionEffect = 8,
        RealEarToCouplerDifference = 9,
        XSPL90 = 10,
        FrequencyResponse = 11,
        InsertionResponseUncompensated = 12,
    }

    public enum TFittingRule : short
    {
        Undefined = 0,
        POGO = 1,
        POGOII = 2,
        NAL = 3,
        NALProf = 4,
        Berger = 5,
        HalfGain = 6,
        ThirdGain = 7,
        DSL = 8,
        LIBBY = 9,
        Byrne = 10,
        CoxMSU = 11,
    }

    /// <summary>
    /// Codes 1 to 4 match BTE, ITC, MITC and Body of the 500 type, while the 501 type gives codes 3
    /// and 4 different names.
    /// </summary>
    public enum THIType : short
    {
        Undefined = 0,
        BTE = 1,
        ITC = 2,
        MITC = 3,
        Body = 4,
    }

    public enum TCouplerType : short
    {
        Undefined = 0,
        RealEar = 1,
        Coupler711 = 2,
        Coupler2cc = 3,
        FreiburgerConicalCoupler = 4,
        FreiburgerConicalChildrenCoupler = 5,
    }
}
