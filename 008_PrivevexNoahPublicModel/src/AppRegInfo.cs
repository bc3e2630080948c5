using System;

namespace Privevex.Noah.Public.Model
{
    /// <summary>
    /// An app a remote host registers; Id is what unregistering names.
    /// </summary>
    public class AppRegInfo
    {
        public int Id { get; set; }

        public Guid RemoteHostID { get; set; }

        public string Name { get; set; }

        public AppType AppType { get; set; }

        public string Version { get; set; }
    }
}
