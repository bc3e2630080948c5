/*
 * Holds one measurement-condition block and a list of TDLFPoint values, and moves them between an
 * in-memory copy, two binary layouts and XML. Binary reads are done here point by point. Every
 * write and the XML read are handed to CurveRecord with the same MeasCond and Curve pair. Assign
 * copies another instance inside a BeginEdit/EndEdit bracket.
 */
using System;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Privevex.Noah.ExternalComponents
{
	public class TDLFAudiogram : NoahObjectsCommon
	{
		#region Props
		/// <summary>
		/// Left null until the MeasCond getter first runs, which creates the object; m_Curve
		/// follows the same pattern, so neither property returns null.
		/// </summary>
		TMeasCond m_MeasCond = null;
		public TMeasCond MeasCond
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_MeasCond ?? (m_MeasCond = new TMeasCond()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_MeasCond = value; }
		}
		NoahObservableCollectionEx<TDLFPoint> m_Curve = null;
		public NoahObservableCollectionEx<TDLFPoint> Curve
		{
[MethodImpl(MethodImplOptions.NoInlining)]
get { return m_Curve ?? (m_Curve = new NoahObservableCollectionEx<TDLFPoint>()); }[MethodImpl(MethodImplOptions.NoInlining)]
private set { m_Curve = value; }
		}
		#endregion

		#region Basic
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Assign( TDLFAudiogram src )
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
		internal void InternalAssign( TDLFAudiogram src )
		{
			MeasCond.InternalAssign(src.MeasCond);
			Curve.Clear();
			foreach (TDLFPoint p in src.Curve)
			{
				var np = new TDLFPoint();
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
			var PCount = br.ReadInt16();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TDLFPoint();
				P.Decode( br );
				// A point whose Freq1 and Intensity1 are both zero is dropped, but only after it
				// has been read, so the reader stays on the next point's data. For example, a
				// stored count of 4 that holds one 0/0 point leaves 3 points in Curve.
				if (P.Freq1 == 0 && P.Intensity1 == 0) continue;
				Curve.Add(P);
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
			// The 100 layout stores the count as 32 bits, where Decode reads 16 bits.
			var PCount = br.ReadInt32();
			Curve.Clear();
			for( int i = 0; i < PCount; i++ )
			{
				var P = new TDLFPoint();
				P.Decode100( br );
				if (P.Freq1 == 0 && P.Intensity1 == 0) continue;
				Curve.Add(P);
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
		public override void Decode( XmlNode srcnode,
			XmlNamespaceManager nsmgr)
		{
			CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
		}
		#endregion
	}
}
