using System;
using CoreHelper;
using NoahServerLib;

namespace NoahServerCore
{
    /// <summary>
    /// The server's licence as the licence check (CoreHelper.Operating) reports it; ObtainLicense
    /// asks the licence check again.
    /// </summary>
    public class LicenseManager : ManagerIF, INoahLicenseManager
    {
        /// <summary>
        /// The server holds no serial number of its own: it asks the licence check under 0.
        /// </summary>
        const int SerialNo = 0;

        Operating operating;

        /// <summary>
        /// Checks the licence at once: an Operating that has checked nothing counts as OK.
        /// </summary>
        public LicenseManager()
        {
            ObtainLicense();
        }

        /// <summary>
        /// Lives as long as the server; remoting never expires it.
        /// </summary>
        public override object InitializeLifetimeService()
        { return (null); }

        public int LicenseStatus { get { return operating.RecordStatus(); } }

        public bool IsLicensed { get { return operating.IsOK(); } }

        public DateTime? ExpireDate { get { return operating.ExipreDate(); } }

        /// <summary>
        /// True when the licence check now reports the server as licensed.
        /// </summary>
        public bool ObtainLicense()
        {
            var newOperating = new Operating();
            bool obtained = newOperating.GetStatus(SerialNo) && newOperating.IsOK();
            operating = newOperating;
            NoahLogger.log.InfoFormat("LicenseManager.ObtainLicense(): status {0}", operating.RecordStatus());
            return obtained;
        }
    }
}
