using log4net;
using System;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// TNOAHDateAndTime
    /// 
    /// Provides TNOAHDateAndTime functionality.
    /// This also includes the timestamp of the file
    /// 
    /// </summary>
    public class TNOAHDateAndTime : NoahObjectsCommon
    {
        private DateTime _DateAndTime;
        public DateTime DateAndTime
        {
            get { return _DateAndTime; }
            set { _DateAndTime = value; }
        }

        private string _timeDifferential; 
        public string TimeDifferential
        {
            get { return _timeDifferential; }
            set { _timeDifferential = value; }
        }

        /// <summary>
        /// BeginEdit comes first and EndEdit sits in finally, so the edit is always closed even
        /// when the copy throws. Notifications stay off while the fields are copied.
        /// </summary>
        public void Assign(TNOAHDateAndTime src)
        {
            BeginEdit();
            try
            {
                NotifyEnabled = false;

                InternalAssign(src);
            }
            finally
            {
                EndEdit();
            }
        }

        /// <summary>
        /// Both fields are immutable values, so after the copy neither object shares anything the
        /// other can change. A null src throws NullReferenceException here.
        /// </summary>
        internal void InternalAssign(TNOAHDateAndTime src)
        {
            _DateAndTime = src._DateAndTime;
            _timeDifferential = src._timeDifferential;
        }

        public override void Decode(BlobReader br)
        {
            DateAndTime = br.ReadTimestamp();
            string sign = "+";   // the default value
            // The two record strings are read only when the timestamp is earlier than 1 January
            // 2013. Anything read after this object depends on that choice.
            if (_DateAndTime < Convert.ToDateTime("01/01/2013"))
            {
                sign = br.ReadRecString();
                string timeDifferential = br.ReadRecString();
            }
        }

        /// <summary>
        /// Writes the timestamp and then, when it is earlier than 1 January 2013, two record strings,
        /// a sign and a time differential. Both strings are the constant defaults below, whatever
        /// this object holds.
        /// </summary>
        public override void Encode(BlobWriter bw)
        {
            bw.WriteTimestamp(DateAndTime);
            
            if (_DateAndTime < Convert.ToDateTime("01/01/2013"))
            {
            string sign = "+";  // the default value
            bw.WriteRecString(sign);

            string timeDifferential = ",205959"; // default
            bw.WriteRecString(timeDifferential); // write to the buffer
            }
        }

        override public void Decode100(BlobReader br)
        {
            // The 100 layout holds the timestamp alone.
            DateAndTime = br.ReadTimestamp();
        }

        override public void Encode100(BlobWriter bw)
        {
            bw.WriteTimestamp(DateAndTime);
        }

        override public bool Encode(NoahXmlWriter stream)
        {
            // DateTime.MinValue means no date and writes nothing.
            stream.WriteElementString("dateandtime", DateAndTime, bIncludeTime: true, evennull: false);
            stream.WriteElementString("timedifferential", TimeDifferential);
            return DateAndTime != DateTime.MinValue;
        }

        override public void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
            if (srcnode == null)
                return;
            DateAndTime = NoahXmlReader.getDateElement(srcnode, "dateandtime", nsmgr);
            TimeDifferential = srcnode.SelectSingleNode("timedifferential", nsmgr)?.InnerText;
        }
    }
}
