using System.Xml;
using System.Xml.XPath;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// TToneAvgCalcValues
    /// This class contains calculation parameters for the pure-tone average (PTA) as well as any computed PTA values
    /// </summary>
    public class TToneAvgCalcValues : NoahObjectsCommon
    {
        /// <summary>
        /// Each ear has two tone-average settings, numbered 1 and 2, and each is kept separately.
        /// </summary>
        private TToneAvg _LeftEar1;
        public TToneAvg LeftEar1
        {
            get { return _LeftEar1; }
            set { _LeftEar1 = value; }
        }

        private TToneAvg _LeftEar2;
        public TToneAvg LeftEar2
        {
            get { return _LeftEar2; }
            set { _LeftEar2 = value; }
        }

        private TToneAvg _RightEar1;
        public TToneAvg RightEar1
        {
            get { return _RightEar1; }
            set { _RightEar1 = value; }
        }

        private TToneAvg _RightEar2;
        public TToneAvg RightEar2
        {
            get { return _RightEar2; }
            set { _RightEar2 = value; }
        }

        public void SetDefault()
        {
        }

        public void Assign(TToneAvgCalcValues src)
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
        /// The four values are set through the properties. TMeasurementNotes instead copies into an
        /// existing instance, but here the target needs no prior values and a null in src is simply
        /// carried over.
        /// </summary>
        internal void InternalAssign(TToneAvgCalcValues src)
        {
            LeftEar1 = src.LeftEar1;
            LeftEar2 = src.LeftEar2;
            RightEar1 = src.RightEar1;
            RightEar2 = src.RightEar2;
        }

        public override void Decode(BlobReader br)
        {
        }

        public override void Encode(BlobWriter bw)
        {
        }

        override public void Decode100(BlobReader br)
        {
        }

        override public void Encode100(BlobWriter bw)
        {
        }

        /// <summary>
        /// Private helpers for the XML form of a single TToneAvg. ParseEnumFlags always returns a
        /// new instance, never null.
        /// </summary>
        private bool EnumFlagsToString(NoahXmlWriter stream, string elementname, TToneAvg v)
        {
            return (true);
        }

        private TToneAvg ParseEnumFlags(XmlNodeList nl)
        {
            return (new TToneAvg());
        }

        override public bool Encode(NoahXmlWriter stream)
        {
            return (true);
        }

        override public void Decode(System.Xml.XmlNode srcnode, System.Xml.XmlNamespaceManager nsmgr)
        {
        }
    }
}
