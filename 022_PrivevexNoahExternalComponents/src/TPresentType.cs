/*
 * Short-backed stimulus presentation type: 0 is Unknown, 1 means none, 2 to 8 are defined
 * presentations, and 21 to 23 are user slots.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    public enum TPresentType : short {
        Unknown = 0,
        NoPresentationType = 1,
        Continuous = 2,
        PulsedPresentation = 3,
        Alternating = 4,
        AmplitudeModulated = 5,
        StepwiseFrequencyModulated = 6,
        Impulse = 7,
        SiSiSignal = 8,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }
}
