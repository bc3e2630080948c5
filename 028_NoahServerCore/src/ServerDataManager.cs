using System.Collections.Generic;
using NoahDataObjects;
using NoahServerLib;

namespace NoahServerCore
{
    /// <summary>
    /// Handles mobile settings, remote host names and data processing agreements behind
    /// IServerDataManager.
    /// </summary>
    public class ServerDataManager : IServerDataManager
    {
        /// <summary>
        /// Lets Dispose and InternalDispose tell whether cleanup already ran.
        /// </summary>
        bool Disposed;

        string FormatMobileCnf(MobileCnf nmc)
        {
            return null;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // PUBLIC METHODS

        public MobileCnf GetMobileCnf()
        {
            return null;
        }

        /// <summary>
        /// Takes the stored and proposed configs; as shown it always returns true.
        /// </summary>
        bool HasHostnameChanged(MobileCnf oldConfig, MobileCnf newConfig)
        {
            return true;
        }

        public bool IsHostNameAvailable(string hostName)
        {
            return true;
        }

        public void AddNameToRemoteHost(string customerName)
        {
        }

        public void DeleteNameForRemoteHost(string customerName)
        {
        }

        public IEnumerable<string> GetNamesForRemoteHost()
        {
            return null;
        }

        /// <summary>
        /// Takes an ownership key and returns names as a sequence, not a list.
        /// </summary>
        public IEnumerable<string> ClaimRemoteHostNames(string ownershipKey)
        {
            return null;
        }

        public void ChangeEmail(string email)
        {
        }

        public void PutMobileCnf(MobileCnf mobileConfig)
        {
        }

        /////////////////////////////////////////////////////////////////////////////////
        // DATA PROCESSING AGREEMENT PROXY

        public DataProcessingAgreement GetAgreement(DataProcessingAgreement agreement)
        {
            return null;
        }

        public bool AcceptAgreement(AcceptDataProcessingAgreement acceptedAgreement)
        {
            return true;
        }

        public bool RevokeAgreement()
        {
            return true;
        }

        public void PutServiceAppDataRequirements(int moduleId, AppDataRequirements appDataRequirements)
        {
        }

        /////////////////////////////////////////////////////////////////////////////////
        // CLEANUP METHODS

        public void Dispose()
        {
        }

        /// <summary>
        /// disposing follows the standard .NET dispose pattern.
        /// </summary>
        void InternalDispose(bool disposing)
        {
        }
    }
}
