/*
 * Short-backed status of one measured point: 0 is Unknown, 1 to 6 are defined states, and 21 to 23
 * are user slots.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    public enum TPointStatus : short {
        Unknown = 0,
        Normal = 1,
        AlwaysResponse = 2,
        NoResponse = 3,
        NotMeasurable = 4,
        DidNotTest = 5,
        CouldNotTest = 6,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }
}
