/*
 * Defines a six-field decay point and a curve of such points with its measurement conditions; each
 * type can copy itself, read and write two binary layouts, and read and write XML. The curve reads
 * its header and then its points in sequence, handing each point to TDecayPoint.Decode or
 * Decode100, and then sorts the list. Writing and XML reading go through CurveRecord. A point's
 * binary form is six 16-bit values in a fixed order, and Encode and Decode must keep that order in
 * step. For the curve, Decode100 differs from Decode in the width of the count, and on both types
 * its transaction adds a log entry.
 */
using System;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Privevex.Noah.ExternalComponents
{
	/// <summary>
	/// Decay曲線上の１点
	/// </summary>
	public class TDecayPoint : NoahObjectsCommon
	{
		#region Props

		#region Freq1
		short _Freq1 = 0;
		public short Freq1
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _Freq1; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _Freq1 = value; }
		}
		#endregion

		#region Intensity1
		short _Intensity1 = 0;
		public short Intensity1
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _Intensity1; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _Intensity1 = value; }
		}
		#endregion

		#region Freq2
		short _Freq2 = 0;
		public short Freq2
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _Freq2; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _Freq2 = value; }
		}
		#endregion

		#region Intensity2
		short _Intensity2 = 0;
		public short Intensity2
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _Intensity2; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _Intensity2 = value; }
		}
		#endregion

		#region StartTimeSec
		short _StartTimeSec = 0;
		public short StartTimeSec
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _StartTimeSec; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _StartTimeSec = value; }
		}
		#endregion

		#region EndTimeSec
		short _EndTimeSec = 0;
		public short EndTimeSec
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _EndTimeSec; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _EndTimeSec = value; }
		}
		#endregion

		#endregion

		#region
		/// <summary>
		/// Marks every field as undefined with Constants.UndefInt; a newly created point instead
		/// starts with all fields at zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDefault()
		{
			Freq1 = Constants.UndefInt;
			Intensity1 = Constants.UndefInt;
			Freq2 = Constants.UndefInt;
			Intensity2 = Constants.UndefInt;
			StartTimeSec = Constants.UndefInt;
			EndTimeSec = Constants.UndefInt;
		}

		/// <summary>
		/// Copies src inside a BeginEdit/EndEdit bracket with NotifyEnabled turned off; EndEdit
		/// sits in finally, so the bracket closes even if the copy throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TDecayPoint src )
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InternalAssign( TDecayPoint src )
		{
			Freq1 = src.Freq1;
			Intensity1 = src.Intensity1;
			Freq2 = src.Freq2;
			Intensity2 = src.Intensity2;
			StartTimeSec = src.StartTimeSec;
			EndTimeSec = src.EndTimeSec;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(BlobReader br)
		{
			// Reads six 16-bit values in the order Encode writes them; reordering either side
			// shifts every later field and every later point in the stream.
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			StartTimeSec = br.ReadInt16();
			EndTimeSec = br.ReadInt16();
			// Starts a transaction whose action does nothing; Decode100 passes an action that adds
			// a log entry.
			TransactionStart(new Action<NoahTransaction>((/*sender=*/
				__tran) =>
			{
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode(BlobWriter bw)
		{
			bw.WriteInt16(Freq1);
			bw.WriteInt16(Intensity1);
			bw.WriteInt16(Freq2);
			bw.WriteInt16(Intensity2);
			bw.WriteInt16(StartTimeSec);
			bw.WriteInt16(EndTimeSec);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100(BlobReader br)
		{
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			StartTimeSec = br.ReadInt16();
			EndTimeSec = br.ReadInt16();
			TransactionStart(new Action<NoahTransaction>((/*sender=*/
				__tran) =>
			{
				__tran.AddLog("DLでも記録された値が優先されます");
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode100(BlobWriter bw)
		{
			// A point is stored the same way in both layouts, so Encode100 reuses Encode and
			// Decode100 reads the same six fields.
			Encode(bw);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Encode(NoahXmlWriter stream)
		{
			stream.WriteElementString("freq1", Freq1, true);
			stream.WriteElementString("intensity1", Intensity1, true);
			stream.WriteElementString("freq2", Freq2, true);
			stream.WriteElementString("intensity2", Intensity2, true);
			stream.WriteElementString("starttimesec", StartTimeSec, true);
			stream.WriteElementString("endtimesec", EndTimeSec, true);
			// Reports whether the point holds data, judged by Freq1 alone: a point whose Freq1 is
			// undefined returns false even though all six elements were written.
			return Freq1 != Constants.UndefInt;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
			// A null node leaves the point unchanged; a missing child element sets that field to
			// Constants.UndefInt.
			if (srcnode == null)
				return;
			Freq1 = NoahXmlReader.getShortElement(srcnode, "freq1", nsmgr, Constants.UndefInt);
			Intensity1 = NoahXmlReader.getShortElement(srcnode, "intensity1", nsmgr, Constants.UndefInt);
			Freq2 = NoahXmlReader.getShortElement(srcnode, "freq2", nsmgr, Constants.UndefInt);
			Intensity2 = NoahXmlReader.getShortElement(srcnode, "intensity2", nsmgr, Constants.UndefInt);
			StartTimeSec = NoahXmlReader.getShortElement(srcnode, "starttimesec", nsmgr, Constants.UndefInt);
			EndTimeSec = NoahXmlReader.getShortElement(srcnode, "endtimesec", nsmgr, Constants.UndefInt);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(TDecayPoint other)
		{
			// Orders by Freq1, then by StartTimeSec; for example (Freq1 500, start 20) comes
			// before (1000, 0), and (1000, 5) comes before (1000, 10).
			int result = Freq1.CompareTo(other.Freq1);
			if (result == 0)
				result = StartTimeSec.CompareTo(other.StartTimeSec);
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Decay
	/// </summary>
	public class TDecayAudiogram : NoahObjectsCommon
	{
		#region Props
		TMeasCond m_MeasCond = null;
		public TMeasCond MeasCond
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_MeasCond ?? (m_MeasCond = new TMeasCond()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_MeasCond = value; }
		}
		/// <summary>
		/// Created lazily like MeasCond above; InternalAssign and the decoders clear and refill
		/// this list in place rather than replacing it.
		/// </summary>
		NoahObservableCollectionEx<TDecayPoint> m_Curve = null;
		public NoahObservableCollectionEx<TDecayPoint> Curve
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_Curve ?? (m_Curve = new NoahObservableCollectionEx<TDecayPoint>()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_Curve = value; }
		}
		#endregion

		#region Basic
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TDecayAudiogram src )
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InternalAssign( TDecayAudiogram src )
		{
			// Copies the conditions into the existing MeasCond and rebuilds Curve with new
			// TDecayPoint objects, so the two audiograms share no point instances afterwards.
			MeasCond.InternalAssign(src.MeasCond);
			Curve.Clear();
			foreach (TDecayPoint p in src.Curve)
			{
				var np = new TDecayPoint();
				np.InternalAssign(p);
				Curve.Add(np);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( BlobReader br )
		{
			// Three leading 16-bit header values are read and discarded before the conditions.
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode( br );
			// A 16-bit point count; zero or a negative value leaves Curve empty.
			var PCount = br.ReadInt16();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TDecayPoint();
				P.Decode( br );
				Curve.Add( P );
			}
			Curve.Sort();
			TransactionStart(new Action<NoahTransaction>((/*sender=*/ 
				__tran) =>
			{
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode( BlobWriter bw )
		{
			CurveRecord.Encode(bw, MeasCond, Curve);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100( BlobReader br )
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode100( br );
			// Same sequence as Decode, except that the point count is 32 bits and each part is
			// read with its Decode100 method.
			var PCount = br.ReadInt32();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TDecayPoint();
				P.Decode100( br );
				Curve.Add( P );
			}
			Curve.Sort();
			TransactionStart(new Action<NoahTransaction>((/*sender=*/ 
				__tran) =>
			{
				__tran.AddLog("DLでも記録された値が優先されます");
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode100( BlobWriter bw )
		{
			CurveRecord.Encode100(bw, MeasCond, Curve);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Encode(NoahXmlWriter stream)
		{
			return CurveRecord.Encode(stream, MeasCond, Curve);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
			CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
		}
		#endregion
	}
}
