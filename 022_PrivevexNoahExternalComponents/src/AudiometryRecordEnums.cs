/*
 * Short-backed codes for an audiometry record: speech material, dB weighting and
 * hearing-instrument condition, plus a masking kind and a bit set of averaged tone frequencies.
 * The short enums share one numbering: 0 is Unknown, 1 is the none-applies entry, the defined
 * kinds follow, and 21 to 23 are user slots, so values from 13 to 20 match no name.
 */
namespace Privevex.Noah.ExternalComponents {
    using System.Xml.Serialization;

    public enum TAUXParm : short {
        Unknown = 0,
        NoAuxiliaryParameter = 1,
        MonoSyllabicWords = 2,
        MultiSyllabicWords = 3,
        DichoticWords = 4,
        Freiburger = 5,
        Reim = 6,
        Numerals = 7,
        SpondaicWords = 8,
        ConversationalSpeech = 9,
        PhoneticallyBalanced = 10,
        SentenceMaterial = 11,
        BodyParts = 12,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }

    public enum TdBWeighting : short {
        Unknown = 0,
        NodBWeighting = 1,
        HL = 2,
        SPL = 3,
        ABS = 4,
        CSL = 5,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }

    /// <summary>
    /// Unlike its neighbours this enum keeps the default int type, with implicit values from None =
    /// 0 to HasNoSpeechMaskingValues = 4.
    /// </summary>
    public enum TMaskingFunc {
        None,
        
        HasMaskingValues,
        
        HasNoMaskingValues,
        
        HasSpeechMaskingValues,
        
        HasNoSpeechMaskingValues,
    }

    public enum THICondition : short {
        Unknown = 0,
        NoCondition = 1,
        UnAided = 2,
        Aided1 = 3,
        Aided2 = 4,
        User1 = 21,
        User2 = 22,
        User3 = 23,
    }

    /// <summary>
    /// Each member is a single bit, so a set of frequencies is an OR: _500 | _1000 | _2000 = 4 + 16
    /// + 64 = 84. User3 takes the top bit, 32768, so all sixteen bits of the ushort are used.
    /// </summary>
    [System.FlagsAttribute()]
    public enum TToneAvg : ushort {
        Unknown = 0,
        _125 = 1,
        _250 = 2,
        _500 = 4,
        _750 = 8,
        _1000 = 16,
        _1500 = 32,
        _2000 = 64,
        _3000 = 128,
        _4000 = 256,
        _6000 = 512,
        _8000 = 1024,
        _12000 = 2048,
        _16000 = 4096,
        User1 = 8192,
        User2 = 16384,
        User3 = 32768,
    }
}
