using System;
using System.Collections.Generic;
using System.Linq;
using NoahDataObjects;
using IServerDataManager = NoahServerLib.IServerDataManager;
using Privevex.Noah.NoahServerRESTApi.Infrastructure.DataRequirements;
using Privevex.Noah.NoahServerRESTModel.Responses;

namespace Privevex.Noah.NoahServerRESTApi.Packages
{
    /// <summary>
    /// Mobile app packages, the remote host names and the mobile services: handed to the server
    /// core's server data manager and mobile services.
    /// </summary>
    public class MobilePackageActions
    {
        /// <summary>
        /// The server data manager of the server core that the server started.
        /// </summary>
        private static IServerDataManager ServerDataManager
        {
            get
            {
                NoahServerCore.ServerCore core = NoahServerCore.ServerCore.Current;
                if (core == null)
                    throw new InvalidOperationException("The server core is not initialized.");
                return core.ServerManager.ServerDataManager;
            }
        }

        public void PutAppDataRequirements(int moduleId, AppDataRequirements requirements)
        {
            ServerDataManager.PutServiceAppDataRequirements(moduleId, requirements == null ? null
                : new NoahServerLib.AppDataRequirements { Name = requirements.Name, Required = requirements.Required });
        }

        public bool IsHostNameAvailable(string hostname)
        {
            return ServerDataManager.IsHostNameAvailable(hostname);
        }

        public void AddNameToRemoteHost(string hostname)
        {
            ServerDataManager.AddNameToRemoteHost(hostname);
        }

        public void DeleteNameForRemoteHost(string hostname)
        {
            ServerDataManager.DeleteNameForRemoteHost(hostname);
        }

        public List<string> GetNamesForRemoteHost()
        {
            return ServerDataManager.GetNamesForRemoteHost().ToList();
        }

        public List<string> ClaimRemoteHostNames(string ownershipKey)
        {
            return ServerDataManager.ClaimRemoteHostNames(ownershipKey).ToList();
        }

        /// <summary>
        /// Starts the mobile services again when either is asked for.
        /// </summary>
        public void RestartMobileServices(bool internetService, bool localService)
        {
            if (!internetService && !localService)
                return;
            NoahServerCore.ServerCore core = NoahServerCore.ServerCore.Current;
            if (core == null)
                throw new InvalidOperationException("The server core is not initialized.");
            core.InitializeMobile();
        }

        /// <summary>
        /// Stores whether each mobile service should run; a state not given stays as it is.
        /// </summary>
        public void PutMobileServicesStates(bool? runInternetService, bool? runLocalService)
        {
            IServerDataManager sdm = ServerDataManager;
            MobileCnf mobileCnf = sdm.GetMobileCnf();
            if (runInternetService != null)
                mobileCnf.RunInternetService = runInternetService.Value;
            if (runLocalService != null)
                mobileCnf.RunLocalService = runLocalService.Value;
            sdm.PutMobileCnf(mobileCnf);
        }

        public GetMobileServiceStatesResponse GetMobileServicesStates()
        {
            MobileCnf mobileCnf = ServerDataManager.GetMobileCnf();
            return new GetMobileServiceStatesResponse { RunInternetService = mobileCnf.RunInternetService, RunLocalService = mobileCnf.RunLocalService };
        }
    }
}
