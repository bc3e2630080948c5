using System;

namespace NoahServerLib
{
    /// <summary>
    /// The data processing agreement of the mobile services.
    /// </summary>
    [Serializable]
    public class DataProcessingAgreement
    {
        public Guid AgreementId { get; set; }

        public Guid AuthorId { get; set; }

        public DateTime AcceptedUtc { get; set; }
    }

    /// <summary>
    /// A data processing agreement as a user accepted it.
    /// </summary>
    [Serializable]
    public class AcceptDataProcessingAgreement
    {
        public Guid AgreementId { get; set; }

        public Guid AuthorId { get; set; }
    }

    /// <summary>
    /// The data a service app needs of the server.
    /// </summary>
    [Serializable]
    public class AppDataRequirements
    {
        /// <summary>
        /// The data parameter, and whether the app requires it.
        /// </summary>
        public string Name { get; set; }

        public bool Required { get; set; }
    }
}
