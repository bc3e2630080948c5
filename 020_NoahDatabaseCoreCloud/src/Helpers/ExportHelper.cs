using System;

namespace NoahDatabaseCoreCloud.Helpers
{
    /// <summary>
    /// The values the caches hold for "none": no current patient, no cloud object found.
    /// </summary>
    internal static class ExportHelper
    {
        internal const int DummyId = -1;

        internal static readonly Guid EmptyGuid = Guid.Empty;
    }
}
