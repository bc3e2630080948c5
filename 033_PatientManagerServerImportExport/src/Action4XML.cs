namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// An action of a Patient4XML; nothing reads its fields yet.
    /// </summary>
    class Action4XML
    {
    }
}
