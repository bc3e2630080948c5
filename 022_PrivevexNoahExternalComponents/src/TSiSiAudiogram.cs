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
get { return 0; }[MethodImpl(MethodImplOptions.NoInlining)]
set { }
		}
		#endregion

		#region Intensity1
		short _Intensity1 = 0;
		public short Intensity1
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return 0; }[MethodImpl(MethodImplOptions.NoInlining)]
set { }
		}
		#endregion

		#region Freq2
		short _Freq2 = 0;
		public short Freq2
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return 0; }[MethodImpl(MethodImplOptions.NoInlining)]
set { }
		}
		#endregion

		#region Intensity2
		short _Intensity2 = 0;
		public short Intensity2
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return 0; }[MethodImpl(MethodImplOptions.NoInlining)]
set { }
		}
		#endregion

		#region ModSize
		short _ModSize = 0;
		public short ModSize
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return 0; }[MethodImpl(MethodImplOptions.NoInlining)]
set { }
		}
		#endregion

		#region NOFHits
		short _NOFHits = 0;
		public short NOFHits
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return 0; }[MethodImpl(MethodImplOptions.NoInlining)]
set { }
		}
		#endregion

		#region NOFIncrements
		short _NOFIncrements = 0;
		public short NOFIncrements
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return 0; }[MethodImpl(MethodImplOptions.NoInlining)]
set { }
		}
		#endregion

		#endregion

		#region
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDefault()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TSiSiPoint src )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InternalAssign( TSiSiPoint src )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(BlobReader br)
		{
			// These seven 16-bit values are the record layout in order, 14 bytes per point.
			// Swapping two reads shifts every later field and every later point.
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
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode(BlobWriter bw)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100(BlobReader br)
		{
			// Same layout as Decode. The 100 variant differs only in writing a fixed log message
			// inside the transaction.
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
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Encode(NoahXmlWriter stream)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(TSiSiPoint other)
		{
			return 0;
		}
		#endregion
	}

	/// <summary>
	/// SISI
	/// </summary>
	public class TSiSiAudiogram : NoahObjectsCommon
	{
		#region Props
		TMeasCond m_MeasCond = null;
		public TMeasCond MeasCond
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return null; }[MethodImpl(MethodImplOptions.NoInlining)]
private set { }
		}
		NoahObservableCollectionEx<TSiSiPoint> m_Curve = null;
		public NoahObservableCollectionEx<TSiSiPoint> Curve
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return null; }[MethodImpl(MethodImplOptions.NoInlining)]
private set { }
		}
		#endregion

		#region Basic
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TSiSiAudiogram src )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InternalAssign( TSiSiAudiogram src )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( BlobReader br )
		{
			// Three 16-bit header values are skipped to reach the measurement conditions, which
			// must be read before the count.
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode( br );
			// The count is a signed 16-bit value. Zero or a negative count runs no iterations and
			// leaves the curve empty. Example: a count of 3 is followed by 3 × 14 = 42 bytes of
			// point data.
			var PCount = br.ReadInt16();
			// Clearing first makes a repeated decode replace the curve rather than append to it.
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TSiSiPoint();
				P.Decode( br );
				Curve.Add( P );
			}
			// Unlike the frequency-discrimination curve, no points are filtered out here; every
			// decoded point is kept and then sorted.
			Curve.Sort();
			TransactionStart(new Action<NoahTransaction>((/*sender=*/ 
				__tran) =>
			{
			}));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Encode( BlobWriter bw )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100( BlobReader br )
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode100( br );
			// In the 100 format the count is 32 bits wide, so reading it as 16 bits would misalign
			// all following points.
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
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Encode(NoahXmlWriter stream)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
		}
		#endregion
	}
}
