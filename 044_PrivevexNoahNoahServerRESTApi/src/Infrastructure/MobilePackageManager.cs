using System;
using System.Linq;
using NoahDataObjects;
using Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Stores the permissions of mobile app packages.
    /// </summary>
    public static class MobilePackageManager
    {
        /// <summary>
        /// Stores the app of the package with the permissions it asks for, in place of those it
        /// asked for before (a new app is pending acceptance). True (errors), and nothing stored,
        /// when the package names a permission that the server's data manager does not hold.
        /// </summary>
        public static bool PutMobileAppPermissions(int moduleId, int[] permissionIds)
        {
            int[] ids = permissionIds ?? new int[0];
            int[] known = SupportActions.DataManager.GetAppPermissionsAsync().GetAwaiter().GetResult().Select(p => p.PermissionID).ToArray();
            if (ids.Except(known).Any())
                return true;
            MobileAppsStore.Change(s =>
            {
                if (!s.Apps.Any(a => a.ModuleID == moduleId))
                    s.Apps.Add(new NoahDataObjects.MobileApp { ModuleID = moduleId, AcceptState = AcceptState.Pending });
                s.Permissions.RemoveAll(p => p.ModuleID == moduleId);
                int id = s.Permissions.Select(p => p.ID).DefaultIfEmpty().Max();
                foreach (int permissionId in ids.Distinct())
                    s.Permissions.Add(new MobileAppPermission { ID = ++id, ModuleID = moduleId, PermissionID = permissionId });
            });
            return false;
        }
    }
}
