using System.Collections.Generic;

namespace Privevex.Noah.NoahServerRESTModel.Responses
{
    /// <summary>
    /// Body of a reply.
    /// </summary>
    public class GetHIPAALogsResponse
    {
        /// <summary>
        /// The records of the page asked for.
        /// </summary>
        public List<HIPAALogRecord> Records { get; set; }

        /// <summary>
        /// How many records the filter matches, on all pages.
        /// </summary>
        public int TotalCount { get; set; }
    }
}
