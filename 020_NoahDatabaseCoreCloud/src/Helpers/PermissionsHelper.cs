using System.Threading.Tasks;
using NoahDataObjects;

namespace NoahDatabaseCoreCloud.Helpers
{
    /// <summary>
    /// The permissions of the signed-in user. Every user reads the patients and the configuration;
    /// what belongs to other users (their patients, their setups) and the configuration are written
    /// and deleted by administrators only.
    /// </summary>
    internal static class PermissionsHelper
    {
        /// <summary>
        /// The user that signed in last.
        /// </summary>
        internal static User CurrentUser { get; set; }

        private static bool IsAdmin(CloudDataManager dataManager)
        {
            return dataManager.CheckLogin().Item3.IsAdmin != 0;
        }

        internal static Task<bool> IsAllowedToReadOtherPatientsAsync(CloudDataManager dataManager)
        {
            dataManager.CheckLogin();
            return Task.FromResult(true);
        }

        internal static Task<bool> IsAllowedToWriteOtherUsersPatientsAsync(CloudDataManager dataManager)
        {
            return Task.FromResult(IsAdmin(dataManager));
        }

        internal static Task<bool> IsAllowedToDeleteOtherUsersPatientsAsync(CloudDataManager dataManager)
        {
            return Task.FromResult(IsAdmin(dataManager));
        }

        internal static Task<bool> IsAllowedToReadSetupsOfOtherUsersAsync(CloudDataManager dataManager)
        {
            return Task.FromResult(IsAdmin(dataManager));
        }

        internal static Task<bool> IsAllowedToWriteSetupsOfOtherUsersAsync(CloudDataManager dataManager)
        {
            return Task.FromResult(IsAdmin(dataManager));
        }

        internal static Task<bool> IsAllowedToReadConfigurationAsync(CloudDataManager dataManager)
        {
            dataManager.CheckLogin();
            return Task.FromResult(true);
        }

        internal static Task<bool> IsAllowedToWriteConfigurationAsync(CloudDataManager dataManager)
        {
            return Task.FromResult(IsAdmin(dataManager));
        }
    }
}
