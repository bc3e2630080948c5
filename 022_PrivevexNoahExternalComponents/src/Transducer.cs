/*
 * Short-backed calibration standards and transducer types. Both use 0 for Unknown, 1 for none, and
 * 21 to 23 as user slots.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Each base standard sits at an even value from 2 to 10, and its _FFEQ form sits at the next
    /// odd value, such as ISO7566 = 4 and ISO7566_FFEQ = 5.
    /// </summary>
    public enum TTransCalStand : short {
        Unknown = 0,
        NoTransducerCalibrationStandard = 1,
        ISO389 = 2,
        ISO389_FFEQ = 3,
        ISO7566 = 4,
        ISO7566_FFEQ = 5,
        ISO8798 = 6,
        ISO8798_FFEQ = 7,
        ISO226 = 8,
        ISO226_FFEQ = 9,
        ANSIS36 = 10,
        ANSIS36_FFEQ = 11,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }

    public enum TTransType : short {
        Unknown = 0,
        NoTransducerType = 1,
        TDH39 = 2,
        HDA200 = 3,
        EARTONE3A = 4,
        DT48 = 5,
        TDH49 = 6,
        B71 = 7,
        B72 = 8,
        Beoton = 9,
        Holmberg = 10,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }
}
