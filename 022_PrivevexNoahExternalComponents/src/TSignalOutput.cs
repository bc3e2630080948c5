/*
 * Short-backed signal output: 0 is Unknown and 1 means none. Air, bone, free field and insert
 * phone then each take left, right and binaural in turn, so FreeField is 8, 9 and 10; 21 to 23 are
 * user slots.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    public enum TSignalOutput : short {
        Unknown = 0,
        NoSignalOutput = 1,
        AirConductorLeft = 2,
        AirConductorRight = 3,
        AirConductorBinaural = 4,
        BoneConductorLeft = 5,
        BoneConductorRight = 6,
        BoneConductorBinaural = 7,
        FreeFieldLeft = 8,
        FreeFieldRight = 9,
        FreeFieldBinaural = 10,
        InsertPhoneLeft = 11,
        InsertPhoneRight = 12,
        InsertPhoneBinaural = 13,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }
}
