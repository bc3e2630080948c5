using System;

namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    /// <summary>
    /// Body of a request.
    /// </summary>
    public class GetHIPAALogs
    {
        /// <summary>
        /// The page, from 1, of PageSize records.
        /// </summary>
        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        /// <summary>
        /// The filter: records from FromDate and before ToDate, of one patient or user; null
        /// filters nothing.
        /// </summary>
        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public int? PatientId { get; set; }

        public int? UserId { get; set; }
    }
}
