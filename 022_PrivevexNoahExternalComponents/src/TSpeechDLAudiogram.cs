/*
 * Defines a four-field speech point and three curve classes, DL, SRT and MCL, each of which holds
 * measurement conditions and a list of these points. The three curves share the same copy, decode
 * and encode sequence: three skipped header values, the conditions, a point count and the points,
 * followed by a sort. Writing and XML reading are delegated to CurveRecord. They differ only in
 * the DL curve's Decode layout, whose count is read as 32 bits and written with wideCount: true,
 * where SRT and MCL use 16 bits. TSpeechPoint implements IComparable, ordering by Intensity1 and
 * then by ScorePct.
 */
using System;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Privevex.Noah.ExternalComponents
{
	/// <summary>
	/// Speech曲線上の１点
	/// </summary>
	public class TSpeechPoint : NoahObjectsCommon, IComparable<TSpeechPoint>
	{
		#region Props

		#region Intensity1
		short _Intensity1 = 0;
		public short Intensity1
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _Intensity1; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _Intensity1 = value; }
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

		#region ScorePct
		short _ScorePct = 0;
		public short ScorePct
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _ScorePct; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _ScorePct = value; }
		}
		#endregion

		#region Words
		short _Words = 0;
		public short Words
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return _Words; }[MethodImpl(MethodImplOptions.NoInlining)]
set { _Words = value; }
		}
		#endregion

		#endregion

		#region
		/// <summary>
		/// Marks all four fields undefined; a newly created point holds zeros instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDefault()
		{
			Intensity1 = Constants.UndefInt;
			Intensity2 = Constants.UndefInt;
			ScorePct = Constants.UndefInt;
			Words = Constants.UndefInt;
		}

		/// <summary>
		/// Copies src between BeginEdit and EndEdit with NotifyEnabled off; EndEdit is in finally,
		/// so it runs even if the copy fails.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TSpeechPoint src )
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
		internal void InternalAssign( TSpeechPoint src )
		{
			Intensity1 = src.Intensity1;
			Intensity2 = src.Intensity2;
			ScorePct = src.ScorePct;
			Words = src.Words;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(BlobReader br)
		{
			// Four 16-bit values, read in the exact order Encode writes them; the curve readers
			// rely on each point consuming just these four values so that the next point starts
			// right after them.
			Intensity1 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			ScorePct = br.ReadInt16();
			Words = br.ReadInt16();
			// The transaction action is empty here; Decode100 adds a log entry instead.
			TransactionStart(new Action<NoahTransaction>((/*sender=*/
				__tran) =>
			{
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode(BlobWriter bw)
		{
			bw.WriteInt16(Intensity1);
			bw.WriteInt16(Intensity2);
			bw.WriteInt16(ScorePct);
			bw.WriteInt16(Words);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100(BlobReader br)
		{
			Intensity1 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			ScorePct = br.ReadInt16();
			Words = br.ReadInt16();
			TransactionStart(new Action<NoahTransaction>((/*sender=*/
				__tran) =>
			{
				__tran.AddLog("DLでも記録された値が優先されます");
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode100(BlobWriter bw)
		{
			// A point is identical in both layouts, so Encode100 reuses Encode.
			Encode(bw);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Encode(NoahXmlWriter stream)
		{
			stream.WriteElementString("intensity1", Intensity1, true);
			stream.WriteElementString("intensity2", Intensity2, true);
			stream.WriteElementString("scorepct", ScorePct, true);
			stream.WriteElementString("words", Words, true);
			// Reports that data is present when Intensity1 is defined; ScorePct, Words and
			// Intensity2 do not affect the result.
			return Intensity1 != Constants.UndefInt;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
			// A null node leaves all fields as they were; a missing element sets its field to
			// Constants.UndefInt.
			if (srcnode == null)
				return;
			Intensity1 = NoahXmlReader.getShortElement(srcnode, "intensity1", nsmgr, Constants.UndefInt);
			Intensity2 = NoahXmlReader.getShortElement(srcnode, "intensity2", nsmgr, Constants.UndefInt);
			ScorePct = NoahXmlReader.getShortElement(srcnode, "scorepct", nsmgr, Constants.UndefInt);
			Words = NoahXmlReader.getShortElement(srcnode, "words", nsmgr, Constants.UndefInt);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(TSpeechPoint other)
		{
			// Orders by Intensity1, then by ScorePct; for example (30, 80) comes before (30, 90),
			// and (20, 100) comes before both. Points equal in these two fields compare as 0 even
			// if Words or Intensity2 differ.
			int result = Intensity1.CompareTo(other.Intensity1);
			if (result == 0)
				result = ScorePct.CompareTo(other.ScorePct);
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Speech
	/// </summary>
	public class TSpeechDLAudiogram : NoahObjectsCommon
	{
		#region Props
		/// <summary>
		/// Created lazily on first read through MeasCond; m_Curve below follows the same pattern,
		/// so neither property returns null.
		/// </summary>
		TMeasCond m_MeasCond = null;
		public TMeasCond MeasCond
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_MeasCond ?? (m_MeasCond = new TMeasCond()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_MeasCond = value; }
		}
		NoahObservableCollectionEx<TSpeechPoint> m_Curve = null;
		public NoahObservableCollectionEx<TSpeechPoint> Curve
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_Curve ?? (m_Curve = new NoahObservableCollectionEx<TSpeechPoint>()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_Curve = value; }
		}
		#endregion

		#region Basic
		/// <summary>
		/// Wraps InternalAssign in an edit bracket with notifications off, the same pattern as
		/// TSpeechPoint.Assign.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TSpeechDLAudiogram src )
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
		internal void InternalAssign( TSpeechDLAudiogram src )
		{
			// Copies the conditions in place and rebuilds Curve from fresh TSpeechPoint copies, so
			// later edits to the src points do not reach this list.
			MeasCond.InternalAssign(src.MeasCond);
			Curve.Clear();
			foreach (TSpeechPoint p in src.Curve)
			{
				var np = new TSpeechPoint();
				np.InternalAssign(p);
				Curve.Add(np);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( BlobReader br )
		{
			// Header values skipped without being kept; they must still be read to reach the
			// conditions.
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode( br );
			// Unlike SRT and MCL, the DL Decode reader takes a 32-bit count, matching the
			// wideCount: true that Encode passes below.
			var PCount = br.ReadInt32();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSpeechPoint();
				P.Decode( br );
				Curve.Add( P );
			}
			Curve.Sort();
			// This reader's transaction runs an empty action, unlike the one in Decode100, which
			// logs an entry.
			TransactionStart(new Action<NoahTransaction>((/*sender=*/ 
				__tran) =>
			{
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode( BlobWriter bw )
		{
			// wideCount: true pairs with the 32-bit count that Decode reads for this class; SRT
			// and MCL call Encode without it and read 16 bits.
			CurveRecord.Encode(bw, MeasCond, Curve, wideCount: true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100( BlobReader br )
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode100( br );
			// The 100 layout reads a 32-bit count for all three speech curves, so the two DL
			// readers use the same count width.
			var PCount = br.ReadInt32();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSpeechPoint();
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

	/// <summary>
	/// Speech
	/// </summary>
	public class TSpeechSRTAudiogram : NoahObjectsCommon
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
		/// Shares TSpeechPoint with the DL and MCL curves, so their points compare and copy
		/// identically.
		/// </summary>
		NoahObservableCollectionEx<TSpeechPoint> m_Curve = null;
		public NoahObservableCollectionEx<TSpeechPoint> Curve
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_Curve ?? (m_Curve = new NoahObservableCollectionEx<TSpeechPoint>()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_Curve = value; }
		}
		#endregion

		#region Basic
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TSpeechSRTAudiogram src )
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
		internal void InternalAssign( TSpeechSRTAudiogram src )
		{
			// Same in-place copy as the DL curve: the conditions first, then one new point per
			// source point.
			MeasCond.InternalAssign(src.MeasCond);
			Curve.Clear();
			foreach (TSpeechPoint p in src.Curve)
			{
				var np = new TSpeechPoint();
				np.InternalAssign(p);
				Curve.Add(np);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( BlobReader br )
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode( br );
			// SRT keeps the 16-bit count in the Decode layout; a value of zero or less gives an
			// empty curve.
			var PCount = br.ReadInt16();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSpeechPoint();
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
			// Called without wideCount, in step with the 16-bit count that Decode reads.
			CurveRecord.Encode(bw, MeasCond, Curve);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100( BlobReader br )
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode100( br );
			// Decode100 reads a 32-bit count and reads each point through Decode100, whose
			// transaction action logs an entry.
			var PCount = br.ReadInt32();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSpeechPoint();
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
			// XML input is passed to CurveRecord along with the existing MeasCond and Curve
			// objects rather than new ones.
			CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
		}
		#endregion
	}

	/// <summary>
	/// Speech
	/// </summary>
	public class TSpeechMCLAudiogram : NoahObjectsCommon
	{
		#region Props
		TMeasCond m_MeasCond = null;
		public TMeasCond MeasCond
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_MeasCond ?? (m_MeasCond = new TMeasCond()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_MeasCond = value; }
		}
		NoahObservableCollectionEx<TSpeechPoint> m_Curve = null;
		public NoahObservableCollectionEx<TSpeechPoint> Curve
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_Curve ?? (m_Curve = new NoahObservableCollectionEx<TSpeechPoint>()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_Curve = value; }
		}
		#endregion

		#region Basic
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TSpeechMCLAudiogram src )
		{
			BeginEdit();
			try
			{
				// NotifyEnabled is turned off before the copy starts, and EndEdit closes the
				// bracket in finally.
				NotifyEnabled = false;
				InternalAssign(src);
			}
			finally
			{
				EndEdit();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InternalAssign( TSpeechMCLAudiogram src )
		{
			// Copies into the existing conditions and list; each source point is cloned through
			// InternalAssign, not shared.
			MeasCond.InternalAssign(src.MeasCond);
			Curve.Clear();
			foreach (TSpeechPoint p in src.Curve)
			{
				var np = new TSpeechPoint();
				np.InternalAssign(p);
				Curve.Add(np);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( BlobReader br )
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode( br );
			// MCL also keeps the 16-bit count, like SRT.
			var PCount = br.ReadInt16();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSpeechPoint();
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
			// No wideCount here either, matching the 16-bit count read in Decode.
			CurveRecord.Encode(bw, MeasCond, Curve);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100( BlobReader br )
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode100( br );
			// The 100 layout uses a 32-bit count for MCL, as for the other speech curves.
			var PCount = br.ReadInt32();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSpeechPoint();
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
