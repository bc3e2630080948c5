/*
 * Short-backed signal type: 0 is Unknown, 1 means no signal, 2 to 9 are defined signals, and 21 to
 * 23 are user slots.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    public enum TSignalType : short {
        Unknown = 0,
        NoSignalApplied = 1,
        PureTone = 2,
        Warble = 3,
        NarrowBandNoise = 4,
        SpeechNoise = 5,
        WhiteNoise = 6,
        PinkNoise = 7,
        AuxiliarySignal = 8,
        Microphone = 9,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }
}
