namespace NoahDatabaseCoreCloud.Helpers.Extensions
{
    /// <summary>
    /// What a user may do, from the user's role.
    /// </summary>
    public static class UserExtensions
    {
        /// <summary>
        /// Only an administrator deletes test actions.
        /// </summary>
        public static bool CanDeleteTestAction(this NoahDataObjects.User user)
        {
            return user != null && user.IsAdmin != 0;
        }
    }
}
