using System;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Stores the permissions of mobile app packages.
    /// </summary>
    public static class MobilePackageManager
    {
        public static bool PutMobileAppPermissions(int moduleId, int[] permissionIds)
        {
            throw new NotImplementedException();
        }
    }
}
