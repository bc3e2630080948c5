using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CoreUtil;
using NoahDataObjects;
using NoahServerLib;
using Privevex.Utility;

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

        /// <summary>
        /// The names the remote host answers to, and the ownership key that claimed each; both
        /// last until the server stops.
        /// </summary>
        readonly object sync = new object();
        readonly HashSet<string> remoteHostNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> claimedNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        string FormatMobileCnf(MobileCnf nmc)
        {
            if (nmc == null)
                return "(none)";
            return string.Format("HostName={0}, Email={1}, RunInternetService={2}, RunLocalService={3}, Agreement={4}, AppDataRequirements={5}",
                nmc.HostName, nmc.Email, nmc.RunInternetService, nmc.RunLocalService,
                nmc.AgreementAcceptedUtc != null ? nmc.AgreementId.ToString() : "(none)", nmc.AppDataRequirements.Count);
        }

        /// <summary>
        /// A copy, so that a caller in the server's process changes the stored configuration only
        /// through PutMobileCnf.
        /// </summary>
        static MobileCnf Copy(MobileCnf nmc)
        {
            using (var reader = new StringReader(nmc.SaveAsXmlText0()))
                return (MobileCnf)new XmlSerializer(typeof(MobileCnf)).Deserialize(reader);
        }

        /////////////////////////////////////////////////////////////////////////////////
        // PUBLIC METHODS

        /// <summary>
        /// The server settings' mobile configuration; an empty one while none was stored.
        /// </summary>
        public MobileCnf GetMobileCnf()
        {
            lock (sync)
            {
                MobileCnf nmc = ServerSettings.Instance.MobileCnf;
                return nmc != null ? Copy(nmc) : new MobileCnf();
            }
        }

        /// <summary>
        /// Takes the stored and proposed configs; host names compare without case.
        /// </summary>
        bool HasHostnameChanged(MobileCnf oldConfig, MobileCnf newConfig)
        {
            return !string.Equals(oldConfig.HostName ?? "", newConfig.HostName ?? "", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A host name is available when it is a valid DNS name that neither the remote host nor
        /// the mobile configuration uses.
        /// </summary>
        public bool IsHostNameAvailable(string hostName)
        {
            if (string.IsNullOrWhiteSpace(hostName) || Uri.CheckHostName(hostName) != UriHostNameType.Dns)
                return false;
            lock (sync)
            {
                if (remoteHostNames.Contains(hostName))
                    return false;
                MobileCnf nmc = ServerSettings.Instance.MobileCnf;
                return nmc == null || !string.Equals(nmc.HostName, hostName, StringComparison.OrdinalIgnoreCase);
            }
        }

        public void AddNameToRemoteHost(string customerName)
        {
            if (string.IsNullOrWhiteSpace(customerName) || Uri.CheckHostName(customerName) != UriHostNameType.Dns)
                throw new ArgumentException("Not a valid host name: " + customerName);
            lock (sync)
                remoteHostNames.Add(customerName);
            NoahLogger.log.InfoFormat("ServerDataManager.AddNameToRemoteHost(): {0}", customerName);
        }

        public void DeleteNameForRemoteHost(string customerName)
        {
            lock (sync)
            {
                remoteHostNames.Remove(customerName ?? "");
                claimedNames.Remove(customerName ?? "");
            }
            NoahLogger.log.InfoFormat("ServerDataManager.DeleteNameForRemoteHost(): {0}", customerName);
        }

        public IEnumerable<string> GetNamesForRemoteHost()
        {
            lock (sync)
                return remoteHostNames.OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Takes an ownership key and returns names as a sequence, not a list: the remote host's
        /// names that no other key has claimed, now claimed by this one.
        /// </summary>
        public IEnumerable<string> ClaimRemoteHostNames(string ownershipKey)
        {
            if (string.IsNullOrEmpty(ownershipKey))
                throw new ArgumentException("An ownership key is needed to claim host names.");
            var claimed = new List<string>();
            lock (sync)
            {
                foreach (string name in remoteHostNames.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
                {
                    string owner;
                    if (claimedNames.TryGetValue(name, out owner) && owner != ownershipKey)
                        continue;
                    claimedNames[name] = ownershipKey;
                    claimed.Add(name);
                }
            }
            return claimed;
        }

        public void ChangeEmail(string email)
        {
            lock (sync)
            {
                MobileCnf nmc = GetMobileCnf();
                nmc.Email = email;
                PutMobileCnf(nmc);
            }
        }

        /// <summary>
        /// Stores the configuration in the server settings and writes them.
        /// </summary>
        public void PutMobileCnf(MobileCnf mobileConfig)
        {
            if (mobileConfig == null)
                throw new ArgumentNullException("mobileConfig");
            lock (sync)
            {
                if (HasHostnameChanged(GetMobileCnf(), mobileConfig))
                    NoahLogger.log.InfoFormat("ServerDataManager.PutMobileCnf(): host name now {0}", mobileConfig.HostName);
                ServerSettings.Instance.SetGlobalClientSettings(SettingsCollection.MobileCnf_Key, Copy(mobileConfig));
                ServerSettings.Instance.Backup();
            }
            NoahLogger.log.InfoFormat("ServerDataManager.PutMobileCnf(): {0}", FormatMobileCnf(mobileConfig));
        }

        /////////////////////////////////////////////////////////////////////////////////
        // DATA PROCESSING AGREEMENT PROXY

        /// <summary>
        /// The accepted agreement; null while none is, or when the one asked for (by a non-empty
        /// AgreementId) is not the accepted one.
        /// </summary>
        public DataProcessingAgreement GetAgreement(DataProcessingAgreement agreement)
        {
            MobileCnf nmc = GetMobileCnf();
            if (nmc.AgreementAcceptedUtc == null)
                return null;
            if (agreement != null && agreement.AgreementId != Guid.Empty && agreement.AgreementId != nmc.AgreementId)
                return null;
            return new DataProcessingAgreement { AgreementId = nmc.AgreementId, AuthorId = nmc.AgreementAuthorId, AcceptedUtc = nmc.AgreementAcceptedUtc.Value };
        }

        /// <summary>
        /// False, and nothing stored, when the agreement or its author is missing.
        /// </summary>
        public bool AcceptAgreement(AcceptDataProcessingAgreement acceptedAgreement)
        {
            if (acceptedAgreement == null || acceptedAgreement.AgreementId == Guid.Empty || acceptedAgreement.AuthorId == Guid.Empty)
                return false;
            lock (sync)
            {
                MobileCnf nmc = GetMobileCnf();
                nmc.AgreementId = acceptedAgreement.AgreementId;
                nmc.AgreementAuthorId = acceptedAgreement.AuthorId;
                nmc.AgreementAcceptedUtc = DateTime.UtcNow;
                PutMobileCnf(nmc);
            }
            return true;
        }

        public bool RevokeAgreement()
        {
            lock (sync)
            {
                MobileCnf nmc = GetMobileCnf();
                nmc.AgreementId = Guid.Empty;
                nmc.AgreementAuthorId = Guid.Empty;
                nmc.AgreementAcceptedUtc = null;
                PutMobileCnf(nmc);
            }
            return true;
        }

        /// <summary>
        /// Sets one data parameter of a service app, in place of the one of the same name.
        /// </summary>
        public void PutServiceAppDataRequirements(int moduleId, AppDataRequirements appDataRequirements)
        {
            if (appDataRequirements == null || string.IsNullOrEmpty(appDataRequirements.Name))
                throw new ArgumentException("A data requirement needs the name of its parameter.");
            lock (sync)
            {
                MobileCnf nmc = GetMobileCnf();
                nmc.AppDataRequirements.RemoveAll(r => r.ModuleId == moduleId && r.Name == appDataRequirements.Name);
                nmc.AppDataRequirements.Add(new MobileAppDataRequirement { ModuleId = moduleId, Name = appDataRequirements.Name, Required = appDataRequirements.Required });
                PutMobileCnf(nmc);
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        // CLEANUP METHODS

        public void Dispose()
        {
            InternalDispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing follows the standard .NET dispose pattern.
        /// </summary>
        void InternalDispose(bool disposing)
        {
            if (Disposed)
                return;
            if (disposing)
            {
                lock (sync)
                {
                    remoteHostNames.Clear();
                    claimedNames.Clear();
                }
            }
            Disposed = true;
        }
    }
}
