/*
 * Models tone-measurement points and the audiogram curves built from them as editable objects that
 * can be copied, written to a binary blob, or read from XML. The point classes (TTonePoint,
 * TDLIPoint, TDLFPoint) hold 16-bit frequency, intensity and status values and serialise their own
 * fields in a fixed order. Each audiogram class pairs a TMeasCond with an observable curve of
 * points and hands every encode and decode call to CurveRecord. Assign wraps InternalAssign in a
 * BeginEdit/EndEdit bracket, and the containers call InternalAssign directly on each new point
 * when they deep-copy a curve. Binary reads must mirror writes field by field, because nothing in
 * the stream names the fields.
 */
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
    /// One measurement point made of two frequency/intensity pairs and a status. TDLIPoint and
    /// TDLFPoint follow the same pattern and add ModSize.
    /// </summary>
    public class TTonePoint : NoahObjectsCommon, IComparable<TTonePoint>
    {

        private short _Freq1 = default(int);
        private short _Intensity1 = default(int);
        private short _Freq2 = default(int);
        private short _Intensity2 = default(int);
        private TPointStatus _Status = TPointStatus.DidNotTest;


        /// <summary>
        /// CompareTo sorts on Freq1 first. XML Encode reports the point as empty when Freq1 equals
        /// Constants.UndefInt.
        /// </summary>
        public short Freq1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// The second pair is carried through copying and serialisation but is ignored by
        /// CompareTo.
        /// </summary>
        public short Freq2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// Status is an auto-property, so a new point starts at the enum's zero value, not
        /// DidNotTest, until SetDefault or a decode sets it.
        /// </summary>
        public TPointStatus Status { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDefault()
        {
            Freq1 = Constants.UndefInt;
            Intensity1 = Constants.UndefInt;
            Freq2 = Constants.UndefInt;
            Intensity2 = Constants.UndefInt;
            Status = TPointStatus.DidNotTest;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TTonePoint src)
        {
            BeginEdit();
            try
            {
                // NotifyEnabled is cleared before any property is written, so it is already off
                // when the first setter runs.
                NotifyEnabled = false;
                InternalAssign(src);
            }
            finally
            {
                // EndEdit sits in finally, so the edit scope is closed even if InternalAssign
                // throws, for example on a null src.
                EndEdit();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TTonePoint src)
        {
            Freq1 = src.Freq1;
            Intensity1 = src.Intensity1;
            Freq2 = src.Freq2;
            Intensity2 = src.Intensity2;
            Status = src.Status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            Freq1 = br.ReadInt16();
            Intensity1 = br.ReadInt16();
            Freq2 = br.ReadInt16();
            Intensity2 = br.ReadInt16();
            // Status travels as a 16-bit number and is cast back to the enum, so the enum's
            // numeric values are part of the stored format.
            Status = (TPointStatus)br.ReadInt16();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            bw.WriteInt16(Freq1);
            bw.WriteInt16(Intensity1);
            bw.WriteInt16(Freq2);
            bw.WriteInt16(Intensity2);
            bw.WriteInt16((short)Status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            Decode(br);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            Encode(bw);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            stream.WriteElementString("freq1", Freq1, true);
            stream.WriteElementString("intensity1", Intensity1, true);
            stream.WriteElementString("freq2", Freq2, true);
            stream.WriteElementString("intensity2", Intensity2, true);
            // Unknown is left out rather than written. Decode maps any status that Try2Parse
            // rejects back to Unknown.
            if (Status != TPointStatus.Unknown)
                stream.WriteElementString("status", Status.ToString());
            // A point without a frequency carries nothing.
            return Freq1 != Constants.UndefInt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            // With no node, the method returns early and the point keeps whatever values it
            // already had.
            if (srcnode == null)
                return;
            Freq1 = NoahXmlReader.getShortElement(srcnode, "freq1", nsmgr, Constants.UndefInt);
            Intensity1 = NoahXmlReader.getShortElement(srcnode, "intensity1", nsmgr, Constants.UndefInt);
            Freq2 = NoahXmlReader.getShortElement(srcnode, "freq2", nsmgr, Constants.UndefInt);
            Intensity2 = NoahXmlReader.getShortElement(srcnode, "intensity2", nsmgr, Constants.UndefInt);
            TPointStatus status;
            // Status becomes Unknown whenever Try2Parse returns false; otherwise it takes the
            // parsed value from the out parameter.
            Status = Status.Try2Parse(NoahXmlReader.getElementData(srcnode, "status", nsmgr), out status) ? status : TPointStatus.Unknown;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(TTonePoint other)
        {
            // Ordered by frequency, then by level.
            int result = Freq1.CompareTo(other.Freq1);
            if (result == 0)
                result = Intensity1.CompareTo(other.Intensity1);
            return result;
        }

    }

    /// <summary>
    /// A curve of tone points together with its measurement conditions. This class owns and copies
    /// the two parts, and CurveRecord does all the encoding and decoding of them.
    /// </summary>
    public class TToneTHRAudiogram : NoahObjectsCommon
        {
        /// <summary>
        /// Both backing objects are created at construction. No member here assigns a new instance,
        /// so a reference obtained from MeasCond or Curve stays the live object across Assign and
        /// decoding.
        /// </summary>
        private TMeasCond cd = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> ce = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get { return cd; } [MethodImpl(MethodImplOptions.NoInlining)]private set { cd = value; } }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get { return ce; } [MethodImpl(MethodImplOptions.NoInlining)]private set { ce = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TToneTHRAudiogram src)
        {
            // Same edit-bracket pattern as the point Assign: BeginEdit first, notifications
            // cleared, then the copy, with EndEdit guaranteed by finally.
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
        internal void InternalAssign(TToneTHRAudiogram src)
        {
            // MeasCond is copied into the existing instance instead of being replaced, which keeps
            // outside references to it valid.
            MeasCond.InternalAssign(src.MeasCond);
            // Clearing first makes the result match src exactly instead of appending src's points
            // after the old ones.
            Curve.Clear();
            foreach (TTonePoint p in src.Curve)
            {
                // A fresh point per entry keeps later edits to one audiogram from showing up in
                // the other.
                TTonePoint np = new TTonePoint();
                np.InternalAssign(p);
                Curve.Add(np);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            // Passes the held MeasCond and Curve to CurveRecord. This object keeps no other state,
            // so those two objects are the entire result.
            CurveRecord.Decode(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            CurveRecord.Encode(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            // The 100 variant goes to CurveRecord's matching 100 routine. Readers and writers must
            // use the same variant for a given blob.
            CurveRecord.Decode100(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            CurveRecord.Encode100(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            // Returns whatever CurveRecord reports, which lets a caller tell whether anything
            // worth keeping was written.
            return CurveRecord.Encode(stream, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
        }
    }
    /// <summary>
    /// Same structure and behaviour as TToneTHRAudiogram. It is also the source type accepted by
    /// TToneUCLAudiogram's second InternalAssign overload.
    /// </summary>
    public class TToneMCLAudiogram : NoahObjectsCommon
    {
        /// <summary>
        /// Created once and kept for the object's lifetime, so the properties always return the
        /// same instances.
        /// </summary>
        private TMeasCond cf = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> cg = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get { return cf; } [MethodImpl(MethodImplOptions.NoInlining)]private set { cf = value; } }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get { return cg; } [MethodImpl(MethodImplOptions.NoInlining)]private set { cg = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TToneMCLAudiogram src)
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
        internal void InternalAssign(TToneMCLAudiogram src)
        {
            MeasCond.InternalAssign(src.MeasCond);
            // Without this Clear, repeated copies would accumulate points.
            Curve.Clear();
            foreach (TTonePoint p in src.Curve)
            {
                TTonePoint np = new TTonePoint();
                np.InternalAssign(p);
                Curve.Add(np);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            CurveRecord.Decode(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            CurveRecord.Encode(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            // Delegates to the 100 variant of CurveRecord, paired with Encode100 below.
            CurveRecord.Decode100(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            CurveRecord.Encode100(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            // The boolean from CurveRecord is passed straight through.
            return CurveRecord.Encode(stream, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
        }
    }

    /// <summary>
    /// Same structure as the other tone-point audiograms. It can also be filled from a
    /// TToneMCLAudiogram through an extra internal overload.
    /// </summary>
    public class TToneUCLAudiogram : NoahObjectsCommon
    {
        private TMeasCond ch = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> ci = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get { return ch; } [MethodImpl(MethodImplOptions.NoInlining)]private set { ch = value; } }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get { return ci; } [MethodImpl(MethodImplOptions.NoInlining)]private set { ci = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TToneUCLAudiogram src)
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

        /// <summary>
        /// Copy from another audiogram of the same type: conditions in place, then a cleared curve
        /// refilled with cloned points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TToneUCLAudiogram src)
        {
            MeasCond.InternalAssign(src.MeasCond);
            Curve.Clear();
            foreach (TTonePoint p in src.Curve)
            {
                TTonePoint np = new TTonePoint();
                np.InternalAssign(p);
                Curve.Add(np);
            }
        }
        /// <summary>
        /// Copies an MCL audiogram into this one. Both curves hold TTonePoint, so points clone
        /// across the two types without conversion. This overload is internal and is not wrapped by
        /// any Assign, so it runs without an edit bracket.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TToneMCLAudiogram src)
        {
            MeasCond.InternalAssign(src.MeasCond);
            // The existing curve is emptied first, so the result holds only the MCL points.
            Curve.Clear();
            foreach (TTonePoint p in src.Curve)
            {
                TTonePoint np = new TTonePoint();
                np.InternalAssign(p);
                Curve.Add(np);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            // Binary decode is delegated. The held objects are the targets passed in.
            CurveRecord.Decode(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            CurveRecord.Encode(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            CurveRecord.Decode100(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            CurveRecord.Encode100(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            return CurveRecord.Encode(stream, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
        }
    }

    /// <summary>
    /// Another tone-point audiogram with the same copy and serialisation pattern as
    /// TToneTHRAudiogram.
    /// </summary>
    public class TABLBAudiogram : NoahObjectsCommon
    {
        private TMeasCond cj = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> ck = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get { return cj; } [MethodImpl(MethodImplOptions.NoInlining)]private set { cj = value; } }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get { return ck; } [MethodImpl(MethodImplOptions.NoInlining)]private set { ck = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TABLBAudiogram src)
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

        /// <summary>
        /// Deep-copies conditions and points from src. Afterwards the two objects share no mutable
        /// parts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TABLBAudiogram src)
        {
            MeasCond.InternalAssign(src.MeasCond);
            // The curve is cleared so its final count equals src's count.
            Curve.Clear();
            foreach (TTonePoint p in src.Curve)
            {
                TTonePoint np = new TTonePoint();
                np.InternalAssign(p);
                Curve.Add(np);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            CurveRecord.Decode(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            CurveRecord.Encode(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            // The 100 variant must pair with Encode100 on the writing side.
            CurveRecord.Decode100(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            CurveRecord.Encode100(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            // Returns CurveRecord's result unchanged.
            return CurveRecord.Encode(stream, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
        }
    }

    /// <summary>
    /// Same pattern again: a TMeasCond plus a TTonePoint curve, with every format handled by
    /// CurveRecord.
    /// </summary>
    public class TStengerAudiogram : NoahObjectsCommon
        {
        private TMeasCond cl = new TMeasCond();
        private NoahObservableCollectionEx<TTonePoint> cn = new NoahObservableCollectionEx<TTonePoint>();

        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get { return cl; } [MethodImpl(MethodImplOptions.NoInlining)]private set { cl = value; } }

        public NoahObservableCollectionEx<TTonePoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get { return cn; } [MethodImpl(MethodImplOptions.NoInlining)]private set { cn = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TStengerAudiogram src)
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

        /// <summary>
        /// Conditions are copied into the held instance, then each source point is cloned into a
        /// new TTonePoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TStengerAudiogram src)
        {
            MeasCond.InternalAssign(src.MeasCond);
            // Clear comes before the loop so no stale points survive the copy.
            Curve.Clear();
            foreach (TTonePoint p in src.Curve)
            {
                TTonePoint np = new TTonePoint();
                np.InternalAssign(p);
                Curve.Add(np);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            CurveRecord.Decode(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            // The binary writer receives the held conditions and curve in the same argument order
            // that Decode uses.
            CurveRecord.Encode(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            CurveRecord.Decode100(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            CurveRecord.Encode100(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            return CurveRecord.Encode(stream, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            // XML decode is delegated with the namespace manager, which is needed to resolve
            // element names.
            CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
        }
    }

    /// <summary>
    /// Point with two frequency/intensity pairs, a ModSize value and a status. Its binary layout
    /// differs from TTonePoint's, so the two types cannot read each other's data.
    /// </summary>
    public class TDLIPoint : NoahObjectsCommon
    {

        private short _Freq1 = default(int);
        private short _Intensity1 = default(int);
        private short _Freq2 = default(int);
        private short _Intensity2 = default(int);
        private short _ModSize = default(int);
        private TPointStatus _Status = TPointStatus.DidNotTest;


        public short Freq1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public short Freq2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// ModSize is copied, serialised and reset with the other values but does not affect
        /// ordering.
        /// </summary>
        public short ModSize { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public TPointStatus Status { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// Puts all five numeric values at Constants.UndefInt and the status at DidNotTest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDefault()
        {
            Freq1 = Constants.UndefInt;
            Intensity1 = Constants.UndefInt;
            Freq2 = Constants.UndefInt;
            Intensity2 = Constants.UndefInt;
            ModSize = Constants.UndefInt;
            Status = TPointStatus.DidNotTest;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TDLIPoint src)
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

        /// <summary>
        /// Raw copy of all six values, used directly when cloning points into a curve.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TDLIPoint src)
        {
            Freq1 = src.Freq1;
            Intensity1 = src.Intensity1;
            Freq2 = src.Freq2;
            Intensity2 = src.Intensity2;
            ModSize = src.ModSize;
            Status = src.Status;
        }

        /// <summary>
        /// Six 16-bit reads. ModSize comes fifth, between Intensity2 and Status, matching Encode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            Freq1 = br.ReadInt16();
            Intensity1 = br.ReadInt16();
            Freq2 = br.ReadInt16();
            Intensity2 = br.ReadInt16();
            ModSize = br.ReadInt16();
            Status = (TPointStatus)br.ReadInt16();
        }

        /// <summary>
        /// The write order mirrors Decode(BlobReader) exactly. Adding a field means changing both
        /// methods in the same position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            bw.WriteInt16(Freq1);
            bw.WriteInt16(Intensity1);
            bw.WriteInt16(Freq2);
            bw.WriteInt16(Intensity2);
            bw.WriteInt16(ModSize);
            bw.WriteInt16((short)Status);
        }

        /// <summary>
        /// The 100 layout is identical to the current one for this point type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            Decode(br);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            Encode(bw);
        }

        /// <summary>
        /// Like TTonePoint's XML form, plus a modsize element. Status is omitted when it is
        /// Unknown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            stream.WriteElementString("freq1", Freq1, true);
            stream.WriteElementString("intensity1", Intensity1, true);
            stream.WriteElementString("freq2", Freq2, true);
            stream.WriteElementString("intensity2", Intensity2, true);
            stream.WriteElementString("modsize", ModSize, true);
            if (Status != TPointStatus.Unknown)
                stream.WriteElementString("status", Status.ToString());
            // A point without a frequency carries nothing.
            return Freq1 != Constants.UndefInt;
        }

        /// <summary>
        /// A missing node leaves the point unchanged. Otherwise, each numeric element falls back to
        /// Constants.UndefInt and an unparsable status becomes Unknown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            if (srcnode == null)
                return;
            Freq1 = NoahXmlReader.getShortElement(srcnode, "freq1", nsmgr, Constants.UndefInt);
            Intensity1 = NoahXmlReader.getShortElement(srcnode, "intensity1", nsmgr, Constants.UndefInt);
            Freq2 = NoahXmlReader.getShortElement(srcnode, "freq2", nsmgr, Constants.UndefInt);
            Intensity2 = NoahXmlReader.getShortElement(srcnode, "intensity2", nsmgr, Constants.UndefInt);
            ModSize = NoahXmlReader.getShortElement(srcnode, "modsize", nsmgr, Constants.UndefInt);
            TPointStatus status;
            Status = Status.Try2Parse(NoahXmlReader.getElementData(srcnode, "status", nsmgr), out status) ? status : TPointStatus.Unknown;
        }

        /// <summary>
        /// Same ordering rule as TTonePoint, on Freq1 then Intensity1. ModSize and the second pair
        /// never decide the order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(TDLIPoint other)
        {
            // Ordered by frequency, then by level.
            int result = Freq1.CompareTo(other.Freq1);
            if (result == 0)
                result = Intensity1.CompareTo(other.Intensity1);
            return result;
        }
    }

    /// <summary>
    /// Curve of TDLIPoint values with its measurement conditions. Only the element type differs
    /// from the tone audiograms.
    /// </summary>
    public class TDLIAudiogram : NoahObjectsCommon
        {
        private TMeasCond co = new TMeasCond();
        private NoahObservableCollectionEx<TDLIPoint> cp = new NoahObservableCollectionEx<TDLIPoint>();
        public TMeasCond MeasCond { [MethodImpl(MethodImplOptions.NoInlining)]get { return co; } [MethodImpl(MethodImplOptions.NoInlining)]private set { co = value; } }

        public NoahObservableCollectionEx<TDLIPoint> Curve { [MethodImpl(MethodImplOptions.NoInlining)]get { return cp; } [MethodImpl(MethodImplOptions.NoInlining)]private set { cp = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TDLIAudiogram src)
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

        /// <summary>
        /// Deep copy that clones each TDLIPoint, ModSize included, into a cleared curve.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TDLIAudiogram src)
        {
            MeasCond.InternalAssign(src.MeasCond);
            Curve.Clear();
            foreach (TDLIPoint p in src.Curve)
            {
                // A new TDLIPoint per entry, so edits to a copied curve stay local.
                TDLIPoint np = new TDLIPoint();
                np.InternalAssign(p);
                Curve.Add(np);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            CurveRecord.Decode(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            CurveRecord.Encode(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            // The 100 variant is handed to CurveRecord along with the TDLIPoint curve.
            CurveRecord.Decode100(br, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            CurveRecord.Encode100(bw, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            // Returns CurveRecord's result unchanged.
            return CurveRecord.Encode(stream, MeasCond, Curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            CurveRecord.Decode(srcnode, nsmgr, MeasCond, Curve);
        }
    }

    /// <summary>
    /// Same fields, binary layout and XML elements as TDLIPoint, but a separate type. A TDLFPoint
    /// curve cannot hold TDLIPoint objects or be copied from them.
    /// </summary>
    public class TDLFPoint : NoahObjectsCommon
    {

        private short _Freq1 = default(int);
        private short _Intensity1 = default(int);
        private short _Freq2 = default(int);
        private short _Intensity2 = default(int);
        private short _ModSize = default(int);
        private TPointStatus _Status = TPointStatus.DidNotTest;


        public short Freq1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity1 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public short Freq2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public short Intensity2 { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public short ModSize { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        public TPointStatus Status { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        /// <summary>
        /// Resets to the undefined state: UndefInt numbers and DidNotTest status.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDefault()
        {
            Freq1 = Constants.UndefInt;
            Intensity1 = Constants.UndefInt;
            Freq2 = Constants.UndefInt;
            Intensity2 = Constants.UndefInt;
            ModSize = Constants.UndefInt;
            Status = TPointStatus.DidNotTest;
        }

        /// <summary>
        /// Edit-bracketed copy. EndEdit runs even if the copy throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(TDLFPoint src)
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

        /// <summary>
        /// Copies all six values, with no null check on src.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InternalAssign(TDLFPoint src)
        {
            Freq1 = src.Freq1;
            Intensity1 = src.Intensity1;
            Freq2 = src.Freq2;
            Intensity2 = src.Intensity2;
            ModSize = src.ModSize;
            Status = src.Status;
        }
        /// <summary>
        /// Reads six 16-bit values in Encode's order, with ModSize before Status.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(BlobReader br)
        {
            Freq1 = br.ReadInt16();
            Intensity1 = br.ReadInt16();
            Freq2 = br.ReadInt16();
            Intensity2 = br.ReadInt16();
            ModSize = br.ReadInt16();
            Status = (TPointStatus)br.ReadInt16();
        }

        /// <summary>
        /// Any change here must be mirrored in Decode(BlobReader), or later fields will be read
        /// from the wrong position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode(BlobWriter bw)
        {
            bw.WriteInt16(Freq1);
            bw.WriteInt16(Intensity1);
            bw.WriteInt16(Freq2);
            bw.WriteInt16(Intensity2);
            bw.WriteInt16(ModSize);
            bw.WriteInt16((short)Status);
        }

        /// <summary>
        /// The 100 format shares the current layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode100(BlobReader br)
        {
            Decode(br);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Encode100(BlobWriter bw)
        {
            Encode(bw);
        }

        /// <summary>
        /// A true return means Freq1 holds a defined frequency.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Encode(NoahXmlWriter stream)
        {
            stream.WriteElementString("freq1", Freq1, true);
            stream.WriteElementString("intensity1", Intensity1, true);
            stream.WriteElementString("freq2", Freq2, true);
            stream.WriteElementString("intensity2", Intensity2, true);
            stream.WriteElementString("modsize", ModSize, true);
            if (Status != TPointStatus.Unknown)
                stream.WriteElementString("status", Status.ToString());
            // A point without a frequency carries nothing.
            return Freq1 != Constants.UndefInt;
        }

        /// <summary>
        /// Each numeric element falls back to Constants.UndefInt when it cannot be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
        {
            if (srcnode == null)
                return;
            Freq1 = NoahXmlReader.getShortElement(srcnode, "freq1", nsmgr, Constants.UndefInt);
            Intensity1 = NoahXmlReader.getShortElement(srcnode, "intensity1", nsmgr, Constants.UndefInt);
            Freq2 = NoahXmlReader.getShortElement(srcnode, "freq2", nsmgr, Constants.UndefInt);
            Intensity2 = NoahXmlReader.getShortElement(srcnode, "intensity2", nsmgr, Constants.UndefInt);
            // ModSize is read from the modsize element, the same name Encode writes.
            ModSize = NoahXmlReader.getShortElement(srcnode, "modsize", nsmgr, Constants.UndefInt);
            TPointStatus status;
            Status = Status.Try2Parse(NoahXmlReader.getElementData(srcnode, "status", nsmgr), out status) ? status : TPointStatus.Unknown;
        }

        /// <summary>
        /// Example: (Freq1 500, Intensity1 30) sorts before (1000, 10) because frequency decides
        /// first. Equal frequency and intensity give 0 whatever ModSize holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(TDLFPoint other)
        {
            // Ordered by frequency, then by level.
            int result = Freq1.CompareTo(other.Freq1);
            if (result == 0)
                result = Intensity1.CompareTo(other.Intensity1);
            return result;
        }
    }
}
