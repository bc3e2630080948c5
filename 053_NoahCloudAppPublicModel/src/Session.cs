using System;
using Noah.Cloud.Common.Public.Model;

namespace Noah.Cloud.App.Public.Model
{
    /// <summary>
    /// A session of a patient; its actions point at it by LegacyId.
    /// </summary>
    public class Session
    {
        public Guid Guid { get; set; }
        public int LegacyId { get; set; }
        public Guid PatientGuid { get; set; }
        public int PatientLegacyId { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class CreateSessionLegacyRequest
    {
        public int? LegacyId { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class PagedCollectionOfSession : PagedCollection<Session>
    {
    }
}
