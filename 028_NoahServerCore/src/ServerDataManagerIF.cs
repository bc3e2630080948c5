/*
 * Exposes a ServerDataManager to remoting clients through IServerDataManager. Nearly every member
 * forwards to the wrapped manager unchanged. The exception is PutMobileCnf, which first checks
 * that a changed host name is available and only then stores the configuration. Both references
 * are readonly and set once in the constructor, and the null lease keeps the object alive until it
 * is disconnected.
 */
namespace NoahServerCore
{
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;

    using NoahDataObjects;
    using NoahServerLib;
    using NoahSystemCS_SharedLib;

    public class ServerDataManagerIF : ManagerIF, IServerDataManager
    {
        readonly INoahClient noahClient;
        readonly ServerDataManager sdm;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerDataManagerIF(INoahClient noahClient, ServerDataManager sdm)
        {
            this.noahClient = noahClient;
            this.sdm = sdm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobileCnf GetMobileCnf()
        { return (sdm.GetMobileCnf()); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataProcessingAgreement GetAgreement(DataProcessingAgreement agreement)
        { return (sdm.GetAgreement(agreement)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AcceptAgreement(AcceptDataProcessingAgreement acceptedAgreement)
        { return sdm.AcceptAgreement(acceptedAgreement); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RevokeAgreement()
        { return sdm.RevokeAgreement(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PutServiceAppDataRequirements(int moduleId, AppDataRequirements appDataRequirements)
        { sdm.PutServiceAppDataRequirements(moduleId, appDataRequirements); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDotNet45Installed()
        { return true; }

        /// <summary>
        /// Worked case: with the configured host name "Clinic", a new name "clinic" matches when
        /// case is ignored and is stored without a check, while "Other" is checked first. A null
        /// configuration or an empty name skips the check and goes straight to the manager.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PutMobileCnfEx(MobileCnf mobileCnf)
        {
            // A new host name must be free; the one already configured stays.
            if (mobileCnf != null && !string.IsNullOrEmpty(mobileCnf.HostName)
                && !string.Equals(sdm.GetMobileCnf().HostName, mobileCnf.HostName, System.StringComparison.OrdinalIgnoreCase))
                VerifyNameAvailable(mobileCnf.HostName);
            // Reached only if the check above threw nothing, so an unavailable name leaves the
            // stored configuration as it was.
            sdm.PutMobileCnf(mobileCnf);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VerifyNameAvailable(string hostName)
        {
            // Turns the manager's false answer into an ArgumentException that names the host, so
            // the remoting caller gets an exception rather than a silent return.
            if (!sdm.IsHostNameAvailable(hostName))
                throw new System.ArgumentException("The host name is not available: " + hostName);
        }

        /// <summary>
        /// Lets a client ask ahead of time; PutMobileCnf runs the same query before storing a
        /// changed name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsHostNameAvailable(string hostName)
        { return sdm.IsHostNameAvailable(hostName); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNameToRemoteHost(string customerName)
        { sdm.AddNameToRemoteHost(customerName); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteNameForRemoteHost(string customerName)
        { sdm.DeleteNameForRemoteHost(customerName); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetNamesForRemoteHost()
        { return (sdm.GetNamesForRemoteHost()); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> ClaimRemoteHostNames(string ownershipKey)
        { return (sdm.ClaimRemoteHostNames(ownershipKey)); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeEmail(string email)
        { sdm.ChangeEmail(email); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PutMobileCnf(MobileCnf mobileCnf)
        { PutMobileCnfEx(mobileCnf); }
    }
}
