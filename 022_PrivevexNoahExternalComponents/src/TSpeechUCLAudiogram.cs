using System.Xml;
namespace Privevex.Noah.ExternalComponents
{
	/// <summary>
	/// Speech discomfort-level (UCL) audiogram record, carried both as binary blobs and as XML.
	/// </summary>
	public class TSpeechUCLAudiogram : NoahObjectsCommon
	{
		private TMeasCond _MeasCond;
		public TMeasCond MeasCond
		{
			get { return _MeasCond; }
			// Private setter: the condition object can only be replaced from inside this class.
			private set { _MeasCond = value; }
		}


		private NoahObservableCollectionEx<TSpeechPoint> _Curve;
		public NoahObservableCollectionEx<TSpeechPoint> Curve
		{
			get { return _Curve; }
			// Private setter: callers edit the points in place and cannot swap the collection.
			private set { _Curve = value; }
		}

		public void Assign(TSpeechUCLAudiogram src)
		{
		}

		internal void InternalAssign(TSpeechUCLAudiogram src)
		{
		}

		public override void Decode(BlobReader br)
		{
		}

		public override void Encode(BlobWriter bw)
		{
		}

		public override void Decode100(BlobReader br)
		{
		}

		public override void Encode100(BlobWriter bw)
		{
		}

		public override bool Encode(NoahXmlWriter stream)
		{
			return true;
		}

		public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
		}
	}
}
