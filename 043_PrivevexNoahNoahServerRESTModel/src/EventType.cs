namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The kind of event the server sends to its clients.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// New global objects; the parameter is their version.
        /// </summary>
        GlobalObjectsUpdated = 1,
        /// <summary>
        /// A patient's data changed; the parameter is "patientId;cookie" (the cookie of the client
        /// that changed it, 0 for the server).
        /// </summary>
        PatientUpdated = 2,
        /// <summary>
        /// The client is to select the patient whose id is the parameter.
        /// </summary>
        SelectPatient = 3,
        /// <summary>
        /// An import ended.
        /// </summary>
        ImportFinished = 4
    }
}
