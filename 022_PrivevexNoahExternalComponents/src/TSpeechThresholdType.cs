/*
 * Short-backed speech threshold kind, with 0 Unknown, 1 NotUsed, 2 to 4 defined, and user slots 21
 * to 23.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    public enum TSpeechThresholdType : short {
        Unknown = 0,
        NotUsed = 1,
        SRT = 2,
        SDT = 3,
        SAT = 4,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }
}
