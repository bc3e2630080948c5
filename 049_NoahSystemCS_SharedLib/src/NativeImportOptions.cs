namespace NoahSystemCS_SharedLib
{
    /// <summary>
    /// How an imported patient is put into the database: as a new patient, replacing the
    /// matching one, or merged into it.
    /// </summary>
    public enum NativeImportOptions
    {
        New,
        Replace,
        Merge
    }
}
