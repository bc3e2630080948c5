namespace NoahDataObjects
{
    /// <summary>
    /// A user of the Noah database; IsAdmin is not 0 for an administrator.
    /// </summary>
    public class User
    {
        public int UserId { get; set; }
        public System.Guid UserGuid { get; set; }
        public string UserName { get; set; }
        public int IsAdmin { get; set; }
    }
}
