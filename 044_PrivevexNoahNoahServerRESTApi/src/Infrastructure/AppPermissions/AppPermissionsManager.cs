using System;
using System.Collections.Generic;
using Common.MobileApp;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions
{
    /// <summary>
    /// The apps on the server and the permissions their users accepted.
    /// </summary>
    public class AppPermissionsManager
    {
        public List<MobileApp> GetApps()
        {
            throw new NotImplementedException();
        }

        public void PutAppPermissions(int moduleId, string userHash, int permissionId, int stateId)
        {
            throw new NotImplementedException();
        }

        public List<AppPermission> GetAppPermissions()
        {
            throw new NotImplementedException();
        }

        public void RemoveAppPermissions(int moduleId, string userHash)
        {
            throw new NotImplementedException();
        }

        public int[] GetMobileAppPermissions(int moduleId)
        {
            throw new NotImplementedException();
        }

        public void DeleteMobileAppPermissions(int moduleId, string appUserSid)
        {
            throw new NotImplementedException();
        }

        public void PutAppsAcceptStates(AppAcceptState[] appsAcceptStates)
        {
            throw new NotImplementedException();
        }
    }
}
