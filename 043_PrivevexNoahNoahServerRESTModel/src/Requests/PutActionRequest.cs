namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    /// <summary>
    /// Body of a request.
    /// </summary>
    public class PutActionRequest
    {
        public Action Action { get; set; }
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
        /// <summary>
        /// The fast view and the references change only when their Modify flag is set.
        /// </summary>
        public bool ModifyFastView { get; set; }
        public FastView FastView { get; set; }
        public bool ModifyActionRefs { get; set; }
        public int[] ActionReferences { get; set; }
    }
}
