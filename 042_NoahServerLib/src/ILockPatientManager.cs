namespace NoahServerLib
{
    /// <summary>
    /// The server's locks; a locked server keeps its reason for the clients to show.
    /// </summary>
    public interface ILockPatientManager
    {
        bool IsServerLocked { get; }

        string ServerLockReason { get; }

        void LockServer( bool locked, string lockReason );
    }
}
