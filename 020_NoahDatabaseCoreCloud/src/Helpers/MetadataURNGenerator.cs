/*
 * Produces a metadata URN string from a type, context and name. Generate returns null for any
 * input.
 */
namespace NoahDatabaseCoreCloud.Helpers
{
    static class MetadataURNGenerator
    {
        internal static string Generate(string metadataType, string context, string name)
        {
            return null;
        }
    }
}
