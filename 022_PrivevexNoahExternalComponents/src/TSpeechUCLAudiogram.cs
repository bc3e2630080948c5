using System.Xml;
namespace Privevex.Noah.ExternalComponents
{
	/// <summary>
	/// Speech discomfort-level (UCL) audiogram record, carried both as binary blobs and as XML.
	/// </summary>
	public class TSpeechUCLAudiogram : NoahObjectsCommon
	{
		private TMeasCond _MeasCond = new TMeasCond();
		public TMeasCond MeasCond
		{
			get { return _MeasCond; }
			// Private setter: the condition object can only be replaced from inside this class.
			private set { _MeasCond = value; }
		}


		private NoahObservableCollectionEx<TSpeechPoint> _Curve = new NoahObservableCollectionEx<TSpeechPoint>();
		public NoahObservableCollectionEx<TSpeechPoint> Curve
		{
			get { return _Curve; }
			// Private setter: callers edit the points in place and cannot swap the collection.
			private set { _Curve = value; }
		}

		public void Assign(TSpeechUCLAudiogram src)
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

		internal void InternalAssign(TSpeechUCLAudiogram src)
		{
			MeasCond.InternalAssign(src.MeasCond);
			Curve.Clear();
			foreach (TSpeechPoint p in src.Curve)
			{
				var np = new TSpeechPoint();
				np.InternalAssign(p);
				Curve.Add(np);
			}
		}

		public override void Decode(BlobReader br)
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode(br);
			var PCount = br.ReadInt16();
			Curve.Clear();
			for (int i = 0; i < PCount; i++)
			{
				var P = new TSpeechPoint();
				P.Decode(br);
				Curve.Add(P);
			}
			Curve.Sort();
		}

		public override void Encode(BlobWriter bw)
		{
			// Three 16-bit header values, skipped by Decode.
			bw.WriteInt16(0);
			bw.WriteInt16(0);
			bw.WriteInt16(0);
			MeasCond.Encode(bw);
			bw.WriteInt16((short)Curve.Count);
			foreach (var P in Curve)
				P.Encode(bw);
		}

		public override void Decode100(BlobReader br)
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode100(br);
			var PCount = br.ReadInt32();
			Curve.Clear();
			for (int i = 0; i < PCount; i++)
			{
				var P = new TSpeechPoint();
				P.Decode100(br);
				Curve.Add(P);
			}
			Curve.Sort();
		}

		public override void Encode100(BlobWriter bw)
		{
			// Three 16-bit header values, skipped by Decode.
			bw.WriteInt16(0);
			bw.WriteInt16(0);
			bw.WriteInt16(0);
			MeasCond.Encode100(bw);
			bw.Write(Curve.Count);
			foreach (var P in Curve)
				P.Encode100(bw);
		}

		public override bool Encode(NoahXmlWriter stream)
		{
			bool bHasData = false;
			Utility.ObjectEncode(MeasCond, stream, "meascond", ref bHasData);
			Utility.ArrayEncode(Curve, stream, "point", ref bHasData);
			return bHasData;
		}

		public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
			if (srcnode == null)
				return;
			MeasCond.Decode(srcnode.SelectSingleNode("meascond", nsmgr), nsmgr);
			Curve.Clear();
			foreach (XmlNode n in srcnode.SelectNodes("point", nsmgr))
			{
				var P = new TSpeechPoint();
				P.Decode(n, nsmgr);
				Curve.Add(P);
			}
			Curve.Sort();
		}
	}
}
