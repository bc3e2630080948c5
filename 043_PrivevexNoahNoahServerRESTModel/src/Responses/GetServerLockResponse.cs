namespace Privevex.Noah.NoahServerRESTModel.Responses
{
    /// <summary>
    /// Body of a reply.
    /// </summary>
    public class GetServerLockResponse
    {
        public bool Locked { get; set; }

        public string LockReason { get; set; }
    }
}
