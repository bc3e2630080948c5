using System;
using System.Collections.Generic;
using System.Linq;
using MobileApp = Common.MobileApp.MobileApp;
using Privevex.Noah.NoahServerRESTApi.Mappers;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions
{
    /// <summary>
    /// The apps on the server and the permissions their users accepted.
    /// </summary>
    public class AppPermissionsManager
    {
        public List<MobileApp> GetApps()
        {
            return MobileAppsStore.Read(s => s.Apps.OrderBy(a => a.ModuleID)
                .Select(a => ModelMapper.Map<NoahDataObjects.MobileApp, MobileApp>(a)).ToList());
        }

        /// <summary>
        /// One state for each app, user and permission: a new one takes the place of the old.
        /// </summary>
        public void PutAppPermissions(int moduleId, string userHash, int permissionId, int stateId)
        {
            if (string.IsNullOrEmpty(userHash))
                throw new ArgumentException("The permission's user hash is missing.");
            MobileAppsStore.Change(s =>
            {
                s.UserPermissions.RemoveAll(p => p.ModuleId == moduleId && p.UserHash == userHash && p.PermissionId == permissionId);
                s.UserPermissions.Add(new AppPermission { ModuleId = moduleId, UserHash = userHash, PermissionId = permissionId, StateId = stateId });
            });
        }

        public List<AppPermission> GetAppPermissions()
        {
            return MobileAppsStore.Read(s => s.UserPermissions);
        }

        public void RemoveAppPermissions(int moduleId, string userHash)
        {
            MobileAppsStore.Change(s => s.UserPermissions.RemoveAll(p => p.ModuleId == moduleId && p.UserHash == userHash));
        }

        /// <summary>
        /// The permissions the app's package asks for (none for an app the server does not hold).
        /// </summary>
        public int[] GetMobileAppPermissions(int moduleId)
        {
            return MobileAppsStore.Read(s => s.Permissions.Where(p => p.ModuleID == moduleId).Select(p => p.PermissionID).ToArray());
        }

        /// <summary>
        /// The user's states are kept under the user hash in lower case, as the app permission
        /// routes give it.
        /// </summary>
        public void DeleteMobileAppPermissions(int moduleId, string appUserSid)
        {
            RemoveAppPermissions(moduleId, appUserSid?.ToLower());
        }

        /// <summary>
        /// Sets the accept state of each app; nothing is changed when one names an app the server
        /// does not hold.
        /// </summary>
        public void PutAppsAcceptStates(AppAcceptState[] appsAcceptStates)
        {
            MobileAppsStore.Change(s =>
            {
                foreach (AppAcceptState state in appsAcceptStates)
                    if (!s.Apps.Any(a => a.ModuleID == state.ModuleId))
                        throw new ArgumentException("No app of module " + state.ModuleId + " is on the server.");
                foreach (AppAcceptState state in appsAcceptStates)
                    s.Apps.First(a => a.ModuleID == state.ModuleId).AcceptState = state.AcceptState;
            });
        }

        /// <summary>
        /// Registers an app that a remote host's mobile services name: a new app is pending
        /// acceptance; one the server holds keeps its state and takes the name, type and version.
        /// </summary>
        public void RegisterApp(NoahDataObjects.MobileApp app)
        {
            MobileAppsStore.Change(s =>
            {
                NoahDataObjects.MobileApp stored = s.Apps.FirstOrDefault(a => a.ModuleID == app.ModuleID);
                if (stored == null)
                    s.Apps.Add(stored = new NoahDataObjects.MobileApp { ModuleID = app.ModuleID, AcceptState = NoahDataObjects.AcceptState.Pending });
                stored.Name = app.Name;
                stored.MobileAppType = app.MobileAppType;
                stored.Version = app.Version;
            });
        }

        /// <summary>
        /// Removes the app with the permissions its package asks for and its users' states.
        /// </summary>
        public void UnRegisterApp(int moduleId)
        {
            MobileAppsStore.Change(s =>
            {
                if (s.Apps.RemoveAll(a => a.ModuleID == moduleId) == 0)
                    throw new ArgumentException("No app of module " + moduleId + " is on the server.");
                s.Permissions.RemoveAll(p => p.ModuleID == moduleId);
                s.UserPermissions.RemoveAll(p => p.ModuleId == moduleId);
            });
        }
    }
}
