namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    /// <summary>
    /// Body of a request.
    /// </summary>
    public class GetArchivedHIPAALogs : GetHIPAALogs
    {
        /// <summary>
        /// One of the archived files (archived-files); null reads them all.
        /// </summary>
        public string FileName { get; set; }
    }
}
