using System;

namespace Privevex.Noah.NoahServerRESTApi.Model
{
    /// <summary>
    /// What the REST API keeps of a connected client, by its connection guid.
    /// </summary>
    public class ClientData
    {
        public Guid ConnectionGuid { get; set; }

        /// <summary>
        /// The address the client called from.
        /// </summary>
        public string ClientIP { get; set; }
    }
}
