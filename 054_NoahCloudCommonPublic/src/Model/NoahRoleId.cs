namespace Noah.Cloud.Common.Public.Model
{
    /// <summary>
    /// The Noah roles a cloud user role stands for.
    /// </summary>
    public enum NoahRoleId
    {
        User = 0,
        Administrator = 1,
        SuperUser = 2
    }
}
