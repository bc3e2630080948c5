using System;
using System.Collections.Generic;
using Privevex.Noah.NoahServerRESTApi.Infrastructure.DataRequirements;
using Privevex.Noah.NoahServerRESTModel.Responses;

namespace Privevex.Noah.NoahServerRESTApi.Packages
{
    /// <summary>
    /// Mobile app packages, the remote host names and the mobile services.
    /// </summary>
    public class MobilePackageActions
    {
        public void PutAppDataRequirements(int moduleId, AppDataRequirements requirements)
        {
            throw new NotImplementedException();
        }

        public bool IsHostNameAvailable(string hostname)
        {
            throw new NotImplementedException();
        }

        public void AddNameToRemoteHost(string hostname)
        {
            throw new NotImplementedException();
        }

        public void DeleteNameForRemoteHost(string hostname)
        {
            throw new NotImplementedException();
        }

        public List<string> GetNamesForRemoteHost()
        {
            throw new NotImplementedException();
        }

        public List<string> ClaimRemoteHostNames(string ownershipKey)
        {
            throw new NotImplementedException();
        }

        public void RestartMobileServices(bool internetService, bool localService)
        {
            throw new NotImplementedException();
        }

        public void PutMobileServicesStates(bool? runInternetService, bool? runLocalService)
        {
            throw new NotImplementedException();
        }

        public GetMobileServiceStatesResponse GetMobileServicesStates()
        {
            throw new NotImplementedException();
        }
    }
}
