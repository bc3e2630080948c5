/*
 * Each method returns an UPDATE statement that gives one BaseUserTable column a default, only in
 * rows where that column is NULL, so running it again changes nothing.
 */
namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Queries
{
    /// <summary>
    /// Defaults for empty columns of BaseUserTable.
    /// </summary>
    public static class UserQueries
    {
        public static string FixUserGUIDInUserTableQuery()
        {
            // NEWID() is evaluated for each row, so every user without a GUID gets a distinct one.
            return "UPDATE BaseUserTable SET UserGUID = NEWID() WHERE UserGUID IS NULL";
        }

        public static string FixUserFirstNameInUserTableQuery()
        {
            return "UPDATE BaseUserTable SET FirstName = '' WHERE FirstName IS NULL";
        }

        public static string FixUserMiddleNameInUserTableQuery()
        {
            return "UPDATE BaseUserTable SET MiddleName = '' WHERE MiddleName IS NULL";
        }

        public static string FixUserLastNameInUserTableQuery()
        {
            return "UPDATE BaseUserTable SET LastName = '' WHERE LastName IS NULL";
        }
    }
}
