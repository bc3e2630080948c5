namespace Privevex.Noah.ActionConverters
{
    /// <summary>
    /// Root element names of the XML (format 500) written from the binary REM, HIT and remote
    /// control records; the same names are looked up when reading them back.
    /// </summary>
    public static class RemoteControlCommon
    {
        public const string REM_DATA_ROOT = "RemData";
        public const string HIT_DATA_ROOT = "HitData";
        public const string REFLECTANCE_DATA_ROOT = "RemoteControlData";
    }
}
