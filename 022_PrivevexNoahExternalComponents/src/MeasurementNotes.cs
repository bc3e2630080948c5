/*
 * Holds device and test notes, four free texts plus a calibration date kept as a TNOAHDateAndTime,
 * and converts them to and from the two binary layouts and XML. Binary reads and writes follow one
 * fixed order: two texts, the date, then two more texts. The two layouts differ only in how the
 * date object encodes itself. Assign copies another instance into this one, copying the date into
 * the existing date object rather than taking src's instance.
 */
namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// TMeasurementNotes
    /// 
    /// This class contains information about the audiometer
    /// </summary>
    public class TMeasurementNotes : NoahObjectsCommon
    {
        private string _MakeModel;
        public string MakeModel
        {
            get { return _MakeModel; }
            set { _MakeModel = value; }
        }

        private string _SerialNo;
        public string SerialNo
        {
            get { return _SerialNo; }
            set { _SerialNo = value; }
        }
        
        private TNOAHDateAndTime _DateOfLastCalibration;
        public TNOAHDateAndTime DateOfLastCalibration
        {
            get { return _DateOfLastCalibration; }
            set { _DateOfLastCalibration = value; }
        }

        private string _TestMethod;
        public string TestMethod
        {
            get { return _TestMethod; }
            set { _TestMethod = value; }
        }
        
        private string _TestReliability;
        public string TestReliability
        {
            get { return _TestReliability; }
            set { _TestReliability = value; }       
        }
        

        public void Assign(TMeasurementNotes src)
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
        /// The date is copied into this object's own DateOfLastCalibration, so that object must
        /// already exist. The two date objects stay separate afterwards, unlike the plain reference
        /// copies of the strings.
        /// </summary>
        internal void InternalAssign(TMeasurementNotes src)
        {
            _MakeModel = src._MakeModel;
            _SerialNo = src._SerialNo;
            DateOfLastCalibration.Assign(src.DateOfLastCalibration);
            _TestMethod = src._TestMethod;
            _TestReliability = src._TestReliability;
        }

        public override void Decode(BlobReader br)
        {
            MakeModel = br.ReadRecString();
            SerialNo = br.ReadRecString();
            // A new date object is created on every read instead of decoding into the current one,
            // so a date instance handed out earlier is not changed.
            DateOfLastCalibration = new TNOAHDateAndTime();
            DateOfLastCalibration.Decode(br);
            TestMethod = br.ReadRecString();
            TestReliability = br.ReadRecString();
        }

        /// <summary>
        /// When DateOfLastCalibration is null, a fresh TNOAHDateAndTime is encoded in its place, so
        /// the date slot is always written and Decode finds the texts after it where it expects
        /// them. That fresh object's DateAndTime is DateTime's default, which is earlier than 2013,
        /// so its Encode also writes the sign and differential strings.
        /// </summary>
        public override void Encode(BlobWriter bw)
        {
            bw.WriteRecString(MakeModel);
            bw.WriteRecString(SerialNo);
            (DateOfLastCalibration ?? new TNOAHDateAndTime()).Encode(bw);
            bw.WriteRecString(TestMethod);
            bw.WriteRecString(TestReliability);
        }

        override public void Decode100(BlobReader br)
        {
            MakeModel = br.ReadRecString();
            SerialNo = br.ReadRecString();
            DateOfLastCalibration = new TNOAHDateAndTime();
            DateOfLastCalibration.Decode100(br);
            TestMethod = br.ReadRecString();
            TestReliability = br.ReadRecString();
        }

        override public void Encode100(BlobWriter bw)
        {
            bw.WriteRecString(MakeModel);
            bw.WriteRecString(SerialNo);
            (DateOfLastCalibration ?? new TNOAHDateAndTime()).Encode100(bw);
            bw.WriteRecString(TestMethod);
            bw.WriteRecString(TestReliability);
        }

        /// <summary>
        /// bHasData starts from the four texts only, and the date's encoding receives it by ref so
        /// that it can add its own result. The text elements are written whether or not they hold
        /// anything.
        /// </summary>
        override public bool Encode(NoahXmlWriter stream)
        {
            bool bHasData = !string.IsNullOrEmpty(MakeModel) || !string.IsNullOrEmpty(SerialNo)
                || !string.IsNullOrEmpty(TestMethod) || !string.IsNullOrEmpty(TestReliability);
            stream.WriteElementString("makemodel", MakeModel);
            stream.WriteElementString("serialno", SerialNo);
            Utility.ObjectEncode(DateOfLastCalibration, stream, "dateoflastcalibration", ref bHasData);
            stream.WriteElementString("testmethod", TestMethod);
            stream.WriteElementString("testreliability", TestReliability);
            return bHasData;
        }

        override public void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
            if (srcnode == null)
                return;
            MakeModel = srcnode.SelectSingleNode("makemodel", nsmgr)?.InnerText;
            SerialNo = srcnode.SelectSingleNode("serialno", nsmgr)?.InnerText;
            // A new date is created even when the dateoflastcalibration element is missing.
            // TNOAHDateAndTime.Decode returns early on a null node, so the date then keeps
            // DateAndTime at DateTime.MinValue.
            DateOfLastCalibration = new TNOAHDateAndTime();
            DateOfLastCalibration.Decode(srcnode.SelectSingleNode("dateoflastcalibration", nsmgr), nsmgr);
            TestMethod = srcnode.SelectSingleNode("testmethod", nsmgr)?.InnerText;
            TestReliability = srcnode.SelectSingleNode("testreliability", nsmgr)?.InnerText;
        }
    }
}
