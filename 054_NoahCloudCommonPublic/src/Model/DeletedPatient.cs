using System;

namespace Noah.Cloud.Common.Public.Model
{
    /// <summary>
    /// A patient removed from the cloud database, by its Guid and legacy id.
    /// </summary>
    public class DeletedPatient
    {
        public Guid Guid { get; set; }

        public int LegacyId { get; set; }
    }
}
