using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The licence state of the server.
    /// </summary>
    public class LicenseInfo
    {
        public int Status { get; set; }

        public bool IsLicensed { get; set; }

        public DateTime? ExpireDate { get; set; }
    }
}
