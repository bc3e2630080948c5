using System;
using System.Collections.Concurrent;
using System.Runtime.Caching;
using System.IO.Compression;
using System.Xml;
using System.Xml.Schema;

using System.Runtime.CompilerServices;


using Privevex.Noah;
using Privevex.Noah.ExternalComponents;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// A single tone measurement: two frequency/intensity pairs and a status. Because it declares
    /// IComparable&lt;TTonePoint&gt;, List&lt;T&gt;.Sort() and Comparer&lt;TTonePoint&gt;.Default
    /// use its CompareTo with no comparer passed in.
    /// </summary>
    public class TTonePoint : NoahObjectsCommon, IComparable<TTonePoint>
    {

        /// <summary>
        /// default(int) is the constant 0. A constant int that fits in short converts implicitly,
        /// so this compiles; a non-constant int would need an explicit cast.
        /// </summary>
        private short _Freq1 = default(int);
        private short _Intensity1 = default(int);
        private short _Freq2 = default(int);
        private short _Intensity2 = default(int);
        private TPointStatus _Status = TPointStatus.Unmeas;


        /// <summary>
        /// These values are 16-bit signed, so they must lie between -32768 and 32767. For example,
        /// 8000 fits but 40000 does not. NoInlining keeps each accessor a real call that the JIT
        /// never folds into its caller.
        /// </summary>
        public short Freq1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public short Freq2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public TPointStatus Status { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDefault()
        {
        }

        /// <summary>
        /// Assign is public. InternalAssign can only be reached from inside this assembly, so
        /// copies made there do not go through the public entry point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TTonePoint src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TTonePoint src)
        {
        }

        /// <summary>
        /// Decode must read fields in the same order and at the same widths that Encode writes
        /// them. Decode100 and Encode100 form a second pair, so a blob written by one pair has to
        /// be read back by that same pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
        }

        /// <summary>
        /// The bool result reports whether the point was written to the XML writer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            return true;
        }

        /// <summary>
        /// nsmgr resolves the namespace prefixes used in XPath queries against srcnode. Without it,
        /// a prefixed query has no namespace to match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
        }

        /// <summary>
        /// Return a negative number, zero or a positive number for less than, equal or greater
        /// than. List&lt;T&gt;.Sort is not stable, so points that compare as equal can swap places
        /// after a sort.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(TTonePoint other)
        {
            return 0;
        }

    }

    /// <summary>
    /// A threshold audiogram: one set of measurement conditions and a curve of tone points.
    /// </summary>
    public class TToneTHRAudiogram : NoahObjectsCommon
        {
        private TMeasCond cd = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> ce = new NoahObservableCollectionEx<TTonePoint>();

        /// <summary>
        /// The setter is private, so callers can change the conditions object they are given but
        /// cannot replace it.
        /// </summary>
        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        /// <summary>
        /// Callers can add, remove and reorder points, but only this class can swap in a different
        /// collection instance.
        /// </summary>
        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TToneTHRAudiogram src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TToneTHRAudiogram src)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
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
    }
    /// <summary>
    /// An MCL audiogram with the same shape as the threshold record: measurement conditions plus a
    /// TTonePoint curve.
    /// </summary>
    public class TToneMCLAudiogram : NoahObjectsCommon
    {
        private TMeasCond cf = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> cg = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TToneMCLAudiogram src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TToneMCLAudiogram src)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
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
    }

    /// <summary>
    /// A UCL audiogram, again holding measurement conditions and a TTonePoint curve.
    /// </summary>
    public class TToneUCLAudiogram : NoahObjectsCommon
    {
        private TMeasCond ch = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> ci = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TToneUCLAudiogram src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TToneUCLAudiogram src)
        {
        }
        /// <summary>
        /// This overload takes an MCL audiogram. It is allowed because both types have the same
        /// shape: measurement conditions and a curve of TTonePoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TToneMCLAudiogram src)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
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
    }

    /// <summary>
    /// A balance (ABLB) record that reuses TTonePoint. Each point carries the two
    /// frequency/intensity pairs that are being balanced.
    /// </summary>
    public class TABLBAudiogram : NoahObjectsCommon
    {
        private TMeasCond cj = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> ck = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TABLBAudiogram src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TABLBAudiogram src)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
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
    }

    /// <summary>
    /// A Stenger record that reuses TTonePoint. Each point carries a pair of frequency/intensity
    /// values.
    /// </summary>
    public class TStengerAudiogram : NoahObjectsCommon
        {
        private TMeasCond cl = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> cn = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TStengerAudiogram src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TStengerAudiogram src)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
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
    }

    /// <summary>
    /// An intensity discrimination point. It has the same pairs and status as TTonePoint, plus
    /// ModSize.
    /// </summary>
    public class TDLIPoint : NoahObjectsCommon
    {

        private short _Freq1 = default(int);
        private short _Intensity1 = default(int);
        private short _Freq2 = default(int);
        private short _Intensity2 = default(int);
        private short _ModSize = default(int);
        private TPointStatus _Status = TPointStatus.Unmeas;


        public short Freq1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public short Freq2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// ModSize is also a 16-bit signed value, so it is limited to -32768..32767.
        /// </summary>
        public short ModSize { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public TPointStatus Status { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDefault()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TDLIPoint src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TDLIPoint src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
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

        /// <summary>
        /// TDLIPoint does not declare IComparable&lt;TDLIPoint&gt;.
        /// Comparer&lt;TDLIPoint&gt;.Default therefore ignores this method, and a sort must pass it
        /// in explicitly, for example list.Sort((a, b) =&gt; a.CompareTo(b)).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(TDLIPoint other)
        {
            return 0;
        }
    }

    /// <summary>
    /// A discrimination record whose curve holds TDLIPoint, not TTonePoint, so it cannot share a
    /// curve with the tone audiograms.
    /// </summary>
    public class TDLIAudiogram : NoahObjectsCommon
        {
        private TMeasCond co = new TMeasCond();
        private NoahObservableCollectionEx<TDLIPoint> cp = new NoahObservableCollectionEx<TDLIPoint>();
        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        public NoahObservableCollectionEx<TDLIPoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TDLIAudiogram src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TDLIAudiogram src)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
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
    }

    /// <summary>
    /// A frequency discrimination point. It has the same fields as TDLIPoint but is a separate
    /// type, so the two do not convert to each other.
    /// </summary>
    public class TDLFPoint : NoahObjectsCommon
    {

        private short _Freq1 = default(int);
        private short _Intensity1 = default(int);
        private short _Freq2 = default(int);
        private short _Intensity2 = default(int);
        private short _ModSize = default(int);
        private TPointStatus _Status = TPointStatus.Unmeas;


        public short Freq1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public short Freq2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public short ModSize { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public TPointStatus Status { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDefault()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TDLFPoint src)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TDLFPoint src)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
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

        /// <summary>
        /// As with TDLIPoint, no IComparable&lt;TDLFPoint&gt; is declared, so this comparison must
        /// be passed to a sort explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(TDLFPoint other)
        {
            return 0;
        }
    }
}
