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

		#region StartTimeSec
		short _StartTimeSec = 0;
		public short StartTimeSec
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return 0; }[MethodImpl(MethodImplOptions.NoInlining)]
set { }
		}
		#endregion

		#region EndTimeSec
		short _EndTimeSec = 0;
		public short EndTimeSec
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
		public void Assign( TDecayPoint src )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InternalAssign( TDecayPoint src )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode(BlobReader br)
		{
			// Six 16-bit values in this fixed order, 12 bytes per point. Decode100 reads the same
			// layout, so both must change together.
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			StartTimeSec = br.ReadInt16();
			EndTimeSec = br.ReadInt16();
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
			Freq1 = br.ReadInt16();
			Intensity1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Intensity2 = br.ReadInt16();
			StartTimeSec = br.ReadInt16();
			EndTimeSec = br.ReadInt16();
			TransactionStart(new Action<NoahTransaction>((/*sender=*/
				__tran) =>
			{
				// Only the 100 variant writes this message. The transaction opened by the older
				// Decode has an empty body.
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
		public int CompareTo(TDecayPoint other)
		{
			return 0;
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
get { return null; }[MethodImpl(MethodImplOptions.NoInlining)]
private set { }
		}
		NoahObservableCollectionEx<TDecayPoint> m_Curve = null;
		public NoahObservableCollectionEx<TDecayPoint> Curve
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return null; }[MethodImpl(MethodImplOptions.NoInlining)]
private set { }
		}
		#endregion

		#region Basic
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TDecayAudiogram src )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InternalAssign( TDecayAudiogram src )
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode( BlobReader br )
		{
			// Three 16-bit header values are read and dropped before the measurement conditions.
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode( br );
			// The 16-bit count bounds the loop. Example: a count of 4 means 4 × 12 = 48 bytes of
			// points follow. Zero or a negative value yields an empty curve.
			var PCount = br.ReadInt16();
			// The curve is cleared before loading, so decoding into an existing object replaces
			// its points.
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
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Decode100( BlobReader br )
		{
			br.ReadInt16();
			br.ReadInt16();
			br.ReadInt16();
			MeasCond.Decode100( br );
			// The 100 format widens the count to 32 bits while the point layout stays the same.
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
