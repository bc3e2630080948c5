/*
 * Holds one BaseUserTable row as Helper.GetAllUsers reads it. CreateDate and UserGuid are null
 * when their columns are NULL, and a NULL Initials becomes an empty string.
 */
using System;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Models
{    
    public class User
    {
        private int _ID;
        private DateTime? _CreateDate;
        private string _Initials;
        private Guid? _UserGuid;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public DateTime? CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }
        public string Initials
        {
            get { return _Initials; }
            set { _Initials = value; }
        }
        public Guid? UserGuid
        {
            get { return _UserGuid; }
            set { _UserGuid = value; }
        }
    }
}
