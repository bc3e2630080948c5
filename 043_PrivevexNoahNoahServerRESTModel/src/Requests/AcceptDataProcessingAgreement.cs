using System;

namespace Privevex.Noah.NoahServerRESTModel.Requests
{
    /// <summary>
    /// Body of the agreement PUT: which agreement, accepted by whom.
    /// </summary>
    public class AcceptDataProcessingAgreement
    {
        public Guid AgreementId { get; set; }

        public Guid AuthorId { get; set; }
    }
}
