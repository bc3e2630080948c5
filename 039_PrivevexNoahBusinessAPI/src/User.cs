using System;

namespace Privevex.Noah.BusinessAPI
{
    /// <summary>
    /// A user as the business API hands it to the client programs.
    /// </summary>
    [Serializable]
    public class User
    {
        public int UserID { get; set; }
        public Guid UserGUID { get; set; }
        public string Initials { get; set; }
    }
}
