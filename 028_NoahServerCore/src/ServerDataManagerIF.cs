namespace NoahServerCore
{
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;

    using NoahDataObjects;
    using NoahServerLib;
    using NoahSystemCS_SharedLib;

    /// <summary>
    /// Facade over the server data manager for settings, data agreements and remote host names.
    /// </summary>
    public class ServerDataManagerIF : ManagerIF, IServerDataManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerDataManagerIF(INoahClient noahClient, ServerDataManager sdm)
        { }

        /// <summary>
        /// Returning null gives this facade an unlimited remoting lifetime, so it stays reachable
        /// until it is disconnected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobileCnf GetMobileCnf()
        { return (null); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataProcessingAgreement GetAgreement(DataProcessingAgreement agreement)
        { return (null); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AcceptAgreement(AcceptDataProcessingAgreement acceptedAgreement)
        { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RevokeAgreement()
        { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PutServiceAppDataRequirements(int moduleId, AppDataRequirements appDataRequirements)
        { }

        /// <summary>
        /// The private helpers below are reachable only through the public members of this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDotNet45Installed()
        { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PutMobileCnfEx(MobileCnf mobileCnf)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VerifyNameAvailable(string hostName)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsHostNameAvailable(string hostName)
        { return true; }

        /// <summary>
        /// Host names are added, deleted and listed per customer name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNameToRemoteHost(string customerName)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteNameForRemoteHost(string customerName)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetNamesForRemoteHost()
        { return (null); }

        /// <summary>
        /// Returns an IEnumerable of names, so callers should enumerate the result once and copy it
        /// if they need to reuse it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> ClaimRemoteHostNames(string ownershipKey)
        { return (null); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeEmail(string email)
        { }

        /// <summary>
        /// Public entry point for storing the mobile configuration. It sits next to the private
        /// PutMobileCnfEx.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PutMobileCnf(MobileCnf mobileCnf)
        { }
    }
}
