/*
 * Holds one BaseActionTable row as Helper.GetActions reads it: the creation and modification
 * times, the user by ID and GUID, and the action group as a DateTime plus its GUID. Every property
 * is a plain get/set over its backing field with no validation. GetActions sets all of them and
 * throws, rather than leaving a nullable property null, when a column is NULL.
 */
using System;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance.Models
{
    public class Action
    {        
        private int _ID;
        private DateTime? _CreateDate;
        private DateTime? _LastModifiedDate;
        private int? _UserID;
        private Guid? _UserGUID;
        private DateTime? _ActionGroup;
        private Guid? _ActionGroupGUID;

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
        public DateTime? LastModifiedDate
        {
            get { return _LastModifiedDate; }
            set { _LastModifiedDate = value; }
        }
        public int? UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        public Guid? UserGUID
        {
            get { return _UserGUID; }
            set { _UserGUID = value; }
        }
        public DateTime? ActionGroup
        {
            get { return _ActionGroup; }
            set { _ActionGroup = value; }
        }
        public Guid? ActionGroupGUID
        {
            get { return _ActionGroupGUID; }
            set { _ActionGroupGUID = value; }
        }
    }
}
