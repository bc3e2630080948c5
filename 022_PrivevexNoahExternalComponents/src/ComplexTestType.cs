namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Test type as chosen in the audiogram module (test kind together with its conduction). None
    /// comes first, so an unset value reads as None.
    /// </summary>
    public enum ComplexTestType
    {
        None,
        PURETONE
    }

    /// <summary>
    /// The basic audiometric procedures the measurement menu offers; btNone means none is active.
    /// </summary>
    public enum aBasicTestType
    {
        btNone,
        btAC,
        btAN,
        btBC,
        btDF,
        btDM,
        btUF,
        btUM,
        btUN,
        btMLB,
        btUDI,
        btTXT
    }
}
