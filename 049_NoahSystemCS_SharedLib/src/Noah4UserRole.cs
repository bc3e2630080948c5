using System;

namespace NoahSystemCS_SharedLib
{
    /// <summary>
    /// A role users are given; its rights decide what they may do.
    /// </summary>
    [Serializable]
    public class Noah4UserRole
    {
        public int ID { get; set; }
        public Guid RoleGUID { get; set; }
        public string Name { get; set; }
        public int Rights { get; set; }
    }

    /// <summary>
    /// A user account of the cloud (Noah ES) tenant.
    /// </summary>
    [Serializable]
    public class NoahESUser
    {
        public Guid UserGUID { get; set; }
        public int ID { get; set; }
        public string UserName { get; set; }
        public string Initials { get; set; }
        public string Email { get; set; }
    }
}
