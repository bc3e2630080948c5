using System;

namespace NoahServerLib
{
    /// <summary>
    /// The data processing agreement of the mobile services.
    /// </summary>
    [Serializable]
    public class DataProcessingAgreement
    {
    }

    /// <summary>
    /// A data processing agreement as a user accepted it.
    /// </summary>
    [Serializable]
    public class AcceptDataProcessingAgreement
    {
    }

    /// <summary>
    /// The data a service app needs of the server.
    /// </summary>
    [Serializable]
    public class AppDataRequirements
    {
    }
}
