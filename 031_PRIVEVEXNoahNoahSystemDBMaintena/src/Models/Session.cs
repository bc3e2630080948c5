/*
 * Holds the ID, patient ID and creation date of one BaseSessionTable row; Helper.GetSessions
 * creates these objects from its query results.
 */
using System;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Models
{
    public class Session
    {
        private int _ID;
        private int _PatientID;
        private DateTime? _CreateDate;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public int PatientID
        {
            get { return _PatientID; }
            set { _PatientID = value; }
        }
        public DateTime? CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }
    }
}
