/*
 * Defines a seven-field SISI point and a curve of such points with measurement conditions; both
 * can copy themselves, read and write two binary layouts, and read and write XML. The curve
 * decodes three skipped header values, the conditions, a point count and then each point in turn,
 * and sorts the result. Writing and XML reading are passed to CurveRecord. A point's fields travel
 * as seven 16-bit values, and their order must match between Encode and Decode. The two binary
 * layouts differ in the width of the curve's count and in a log entry added by Decode100's
 * transaction.
 */
using System;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Privevex.Noah.ExternalComponents
{
	/// <summary>
	/// SISI曲線上の１点
	/// </summary>
	public class TSiSiPoint : NoahObjectsCommon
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

		#region ModSize
		short _ModSize = 0;
		public short ModSize
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _ModSize; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _ModSize = value; }
		}
		#endregion

		#region NOFHits
		short _NOFHits = 0;
		public short NOFHits
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _NOFHits; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _NOFHits = value; }
		}
		#endregion

		#region NOFIncrements
		short _NOFIncrements = 0;
		public short NOFIncrements
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _NOFIncrements; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _NOFIncrements = value; }
		}
		#endregion

		#endregion

		#region
		/// <summary>
		/// Sets all seven fields to Constants.UndefInt, unlike a new point, whose fields start at
		/// zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDefault()
		{
			Freq1 = Constants.UndefInt;
			Intensity1 = Constants.UndefInt;
			Freq2 = Constants.UndefInt;
			Intensity2 = Constants.UndefInt;
			ModSize = Constants.UndefInt;
			NOFHits = Constants.UndefInt;
			NOFIncrements = Constants.UndefInt;
		}

		/// <summary>
		/// Runs InternalAssign with NotifyEnabled off between BeginEdit and EndEdit; the finally
		/// makes sure EndEdit runs even when the copy throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TSiSiPoint src )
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
		internal void InternalAssign( TSiSiPoint src )
		{
			Freq1 = src.Freq1;
			Intensity1 = src.Intensity1;
			Freq2 = src.Freq2;
			Intensity2 = src.Intensity2;
			ModSize = src.ModSize;
			NOFHits = src.NOFHits;
			NOFIncrements = src.NOFIncrements;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(BlobReader br)
		{
			// Reads seven 16-bit values in the same order Encode writes them, so changing the
			// order on one side misaligns every following point.
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			ModSize = br.ReadInt16();
			NOFHits = br.ReadInt16();
			NOFIncrements = br.ReadInt16();
			// The transaction action here is empty, while Decode100's action adds a log entry;
			// that is the only difference between the two point readers.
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
			bw.WriteInt16(ModSize);
			bw.WriteInt16(NOFHits);
			bw.WriteInt16(NOFIncrements);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100(BlobReader br)
		{
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			ModSize = br.ReadInt16();
			NOFHits = br.ReadInt16();
			NOFIncrements = br.ReadInt16();
			TransactionStart(new Action<NoahTransaction>((/*sender=*/
				__tran) =>
			{
				__tran.AddLog("DLでも記録された値が優先されます");
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode100(BlobWriter bw)
		{
			// Both layouts store a point identically, so the 100 writer reuses Encode.
			Encode(bw);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Encode(NoahXmlWriter stream)
		{
			stream.WriteElementString("freq1", Freq1, true);
			stream.WriteElementString("intensity1", Intensity1, true);
			stream.WriteElementString("freq2", Freq2, true);
			stream.WriteElementString("intensity2", Intensity2, true);
			stream.WriteElementString("modsize", ModSize, true);
			stream.WriteElementString("nofhits", NOFHits, true);
			stream.WriteElementString("nofincrements", NOFIncrements, true);
			// True only when Freq1 is defined; the other six fields do not affect the result,
			// though all of them are written.
			return Freq1 != Constants.UndefInt;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
			// A null node returns with the fields untouched; any missing element reads as
			// Constants.UndefInt.
			if (srcnode == null)
				return;
			Freq1 = NoahXmlReader.getShortElement(srcnode, "freq1", nsmgr, Constants.UndefInt);
			Intensity1 = NoahXmlReader.getShortElement(srcnode, "intensity1", nsmgr, Constants.UndefInt);
			Freq2 = NoahXmlReader.getShortElement(srcnode, "freq2", nsmgr, Constants.UndefInt);
			Intensity2 = NoahXmlReader.getShortElement(srcnode, "intensity2", nsmgr, Constants.UndefInt);
			ModSize = NoahXmlReader.getShortElement(srcnode, "modsize", nsmgr, Constants.UndefInt);
			NOFHits = NoahXmlReader.getShortElement(srcnode, "nofhits", nsmgr, Constants.UndefInt);
			NOFIncrements = NoahXmlReader.getShortElement(srcnode, "nofincrements", nsmgr, Constants.UndefInt);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(TSiSiPoint other)
		{
			// Orders by Freq1, then by Intensity1; for example (1000, 20) precedes (1000, 40), and
			// (500, 60) precedes both.
			int result = Freq1.CompareTo(other.Freq1);
			if (result == 0)
				result = Intensity1.CompareTo(other.Intensity1);
			return result;
		}
		#endregion
	}

	/// <summary>
	/// SISI
	/// </summary>
	public class TSiSiAudiogram : NoahObjectsCommon
	{
		#region Props
		/// <summary>
		/// Left null until the getter first reads it, which then creates a TMeasCond; m_Curve
		/// follows the same lazy pattern.
		/// </summary>
		TMeasCond m_MeasCond = null;
		public TMeasCond MeasCond
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_MeasCond ?? (m_MeasCond = new TMeasCond()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_MeasCond = value; }
		}
		NoahObservableCollectionEx<TSiSiPoint> m_Curve = null;
		public NoahObservableCollectionEx<TSiSiPoint> Curve
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_Curve ?? (m_Curve = new NoahObservableCollectionEx<TSiSiPoint>()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_Curve = value; }
		}
		#endregion

		#region Basic
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TSiSiAudiogram src )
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
		internal void InternalAssign( TSiSiAudiogram src )
		{
			// Fills the existing conditions and list in place and creates a new TSiSiPoint for
			// each source point, so no point object is shared with src.
			MeasCond.InternalAssign(src.MeasCond);
			Curve.Clear();
			foreach (TSiSiPoint p in src.Curve)
			{
				var np = new TSiSiPoint();
				np.InternalAssign(p);
				Curve.Add(np);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( BlobReader br )
		{
			// Header values that this reader skips; they still have to be consumed to reach the
			// conditions.
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode( br );
			// The Decode layout keeps the count in 16 bits; a count of zero or below gives an
			// empty curve.
			var PCount = br.ReadInt16();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSiSiPoint();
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
			// The 100 layout widens the count to 32 bits; the rest of the sequence matches Decode.
			var PCount = br.ReadInt32();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSiSiPoint();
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
