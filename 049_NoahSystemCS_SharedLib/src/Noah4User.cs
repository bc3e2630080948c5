using System;

namespace NoahSystemCS_SharedLib
{
    /// <summary>
    /// A user of the Noah database. ImportedInitials and ImportedUserName are the values the user
    /// had in the archive it was imported from.
    /// </summary>
    [Serializable]
    public class Noah4User
    {
        public int ID { get; set; }
        public Guid UserGUID { get; set; }
        public string Initials { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
        public string ImportedInitials { get; set; }
        public string ImportedUserName { get; set; }
        public int Rights { get; set; }
        public bool UserActive { get; set; }
        public string Password { get; set; }
        public DateTime CreateDate { get; set; }
        public byte[] Image { get; set; }
        public string PhoneNumber { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// Argument of GetUsers.
    /// </summary>
    [Serializable]
    public class Noah4UserRequest
    {
        public bool GetImportedValues { get; set; }
    }
}
