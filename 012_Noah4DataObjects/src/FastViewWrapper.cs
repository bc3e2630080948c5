/*
 * Defines FastView, a serializable snapshot of document content: raw bytes tagged with a format, a
 * version, and create and modify times. FastViewWrapper ties such a snapshot to an action id. The
 * wrapper both inherits FastView and holds a separate FastView in a property, so it carries two
 * independent sets of these fields.
 */
using System;



namespace NoahDataObjects
{
    [Serializable]
    public class FastView
    {
        DateTime _createDate;
        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        /// <summary>
        /// The getter returns the stored array itself, so changes made through it change this
        /// object.
        /// </summary>
        byte[] _data;
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// Unknown is the first member and has value 0, so a new instance reports Unknown until
        /// Format is set.
        /// </summary>
        public enum DataFormat
        {
            Unknown,
            Pdf,
            Rtf,
            Jpg
        }

        DataFormat _format;
        public DataFormat Format
        {
            get { return _format; }
            set { _format = value; }
        }

        DateTime _lastModifiedDate;
        public DateTime LastModifiedDate
        {
            get { return _lastModifiedDate; }
            set { _lastModifiedDate = value; }
        }

        int _version;
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }
    /*CREATE TABLE FastView(
        ActionID	INT  NOT NULL,
        FastView	udt_FastView_Data  NOT NULL,
        CreateDate  DATETIME NOT NULL,
        LastModifiedDate  DATETIME NOT NULL		
       )
     * */
    public class FastViewWrapper : FastView
    {
        int _actionID;
        public int ActionID
        {
            get { return _actionID; }
            set { _actionID = value; }
        }

        FastView _fastView;
        public FastView FastView
        {
            get { return _fastView; }
            set { _fastView = value; }
        }
    }
}
