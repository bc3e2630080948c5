using System;

namespace NoahServerLib
{
    /// <summary>
    /// The server's licence: its status as the licence check reports it, and a new request.
    /// </summary>
    public interface INoahLicenseManager
    {
        int LicenseStatus { get; }

        bool IsLicensed { get; }

        DateTime? ExpireDate { get; }

        bool ObtainLicense();
    }
}
