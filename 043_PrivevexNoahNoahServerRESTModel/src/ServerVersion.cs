using System.Collections.Generic;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The version of the server and the REST API versions it speaks.
    /// </summary>
    public class ServerVersion
    {
        public string NoahVersion { get; set; }

        public List<string> WebAPIVersions { get; set; }

        public List<string> SupportedWebAPIVersions { get; set; }
    }
}
