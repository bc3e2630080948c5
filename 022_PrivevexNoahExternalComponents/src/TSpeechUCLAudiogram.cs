/*
 * Holds one speech UCL curve as a measurement condition plus a collection of speech points. Every
 * binary and XML encode or decode is handed to CurveRecord with both parts.
 */
using System.Xml;
namespace Privevex.Noah.ExternalComponents
{
	public class TSpeechUCLAudiogram : NoahObjectsCommon
	{
		private TMeasCond _MeasCond = new TMeasCond();
		public TMeasCond MeasCond
		{
			get { return _MeasCond; }
			// Both setters are private, so callers change the existing objects rather than
			// replacing them, and Assign copies into them.
			private set { _MeasCond = value; }
		}


		private NoahObservableCollectionEx<TSpeechPoint> _Curve = new NoahObservableCollectionEx<TSpeechPoint>();
		public NoahObservableCollectionEx<TSpeechPoint> Curve
		{
			get { return _Curve; }
			private set { _Curve = value; }
		}

		public void Assign(TSpeechUCLAudiogram src)
		{
			// EndEdit sits in the finally block, so it pairs with this BeginEdit even if
			// InternalAssign throws. Notifications stay off during the copy.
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
		/// Makes a deep copy. The condition is copied into the existing MeasCond, the curve is
		/// cleared, and each source point is cloned into a new TSpeechPoint, so the two curves
		/// share no point objects. An empty source leaves an empty curve.
		/// </summary>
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
			CurveRecord.Decode(br, MeasCond, Curve);
		}

		public override void Encode(BlobWriter bw)
		{
			CurveRecord.Encode(bw, MeasCond, Curve);
		}

		/// <summary>
		/// Decode100 and Encode100 call CurveRecord's separate 100 variants of the blob format.
		/// </summary>
		public override void Decode100(BlobReader br)
		{
			CurveRecord.Decode100(br, MeasCond, Curve);
		}

		public override void Encode100(BlobWriter bw)
		{
			CurveRecord.Encode100(bw, MeasCond, Curve);
		}

		/// <summary>
		/// Returns whatever CurveRecord.Encode reports for the XML writer.
		/// </summary>
		public override bool Encode(NoahXmlWriter stream)
		{
			return CurveRecord.Encode(stream, MeasCond, Curve);
		}

		public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
			CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
		}
	}
}
