using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using log4net;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Base of the audiogram records: binary encode/decode in the current and the 100 layout, XML
    /// encode/decode, and edit brackets that hold back change notification while a record is copied
    /// or decoded.
    /// </summary>
    public abstract class NoahObjectsCommon : INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NoahObjectsCommon));

        private int _editLevel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// While false, no PropertyChanged is raised. EndEdit of the outermost edit switches it on
        /// again.
        /// </summary>
        public bool NotifyEnabled { get; set; } = true;

        public void BeginEdit()
        {
            _editLevel++;
        }

        /// <summary>
        /// Closing the outermost edit re-enables notification and reports the whole object as
        /// changed (empty property name).
        /// </summary>
        public void EndEdit()
        {
            if (_editLevel > 0)
                _editLevel--;
            if (_editLevel == 0)
            {
                NotifyEnabled = true;
                OnPropertyChanged(string.Empty);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (NotifyEnabled)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs body inside an edit bracket with a transaction that collects log lines; the lines
        /// are written to the log when the body is done.
        /// </summary>
        public void TransactionStart(Action<NoahTransaction> body)
        {
            NoahTransaction tran = new NoahTransaction();
            BeginEdit();
            try
            {
                body(tran);
            }
            finally
            {
                EndEdit();
            }
            foreach (string line in tran.Log)
                log.InfoFormat("{0}: {1}", GetType().Name, line);
        }

        public abstract void Decode(BlobReader br);
        public abstract void Encode(BlobWriter bw);
        public abstract void Decode100(BlobReader br);
        public abstract void Encode100(BlobWriter bw);

        /// <summary>
        /// Writes the record's elements into the element the caller has opened; returns whether
        /// anything worth keeping was written.
        /// </summary>
        public abstract bool Encode(NoahXmlWriter stream);
        public abstract void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr);
    }

    /// <summary>
    /// The coding that the audiogram records made of measurement conditions and a curve of points
    /// share. Binary: three 16-bit header values (written as 0, skipped on reading), the
    /// conditions, the point count (16 bits, 32 in the 100 layout) and the points. XML: a
    /// "meascond" element and one "point" element a point. A decoded curve is sorted.
    /// </summary>
    internal static class CurveRecord
    {
        internal static void Decode<T>(BlobReader br, TMeasCond measCond, NoahObservableCollectionEx<T> curve)
            where T : NoahObjectsCommon, new()
        {
            br.ReadInt16();
            br.ReadInt16();
            br.ReadInt16();
            measCond.Decode(br);
            var PCount = br.ReadInt16();
            curve.Clear();
            for (int i = 0; i < PCount; i++)
            {
                var P = new T();
                P.Decode(br);
                curve.Add(P);
            }
            curve.Sort();
        }

        internal static void Decode100<T>(BlobReader br, TMeasCond measCond, NoahObservableCollectionEx<T> curve)
            where T : NoahObjectsCommon, new()
        {
            br.ReadInt16();
            br.ReadInt16();
            br.ReadInt16();
            measCond.Decode100(br);
            var PCount = br.ReadInt32();
            curve.Clear();
            for (int i = 0; i < PCount; i++)
            {
                var P = new T();
                P.Decode100(br);
                curve.Add(P);
            }
            curve.Sort();
        }

        /// <summary>
        /// wideCount writes the count as 32 bits, for the records whose older layout reads it so.
        /// </summary>
        internal static void Encode<T>(BlobWriter bw, TMeasCond measCond, NoahObservableCollectionEx<T> curve, bool wideCount = false)
            where T : NoahObjectsCommon, new()
        {
            bw.WriteInt16(0);
            bw.WriteInt16(0);
            bw.WriteInt16(0);
            measCond.Encode(bw);
            if (wideCount)
                bw.Write(curve.Count);
            else
                bw.WriteInt16((short)curve.Count);
            foreach (var P in curve)
                P.Encode(bw);
        }

        internal static void Encode100<T>(BlobWriter bw, TMeasCond measCond, NoahObservableCollectionEx<T> curve)
            where T : NoahObjectsCommon, new()
        {
            bw.WriteInt16(0);
            bw.WriteInt16(0);
            bw.WriteInt16(0);
            measCond.Encode100(bw);
            bw.Write(curve.Count);
            foreach (var P in curve)
                P.Encode100(bw);
        }

        internal static bool Encode<T>(NoahXmlWriter stream, TMeasCond measCond, NoahObservableCollectionEx<T> curve)
            where T : NoahObjectsCommon, new()
        {
            bool bHasData = false;
            Utility.ObjectEncode(measCond, stream, "meascond", ref bHasData);
            Utility.ArrayEncode(curve, stream, "point", ref bHasData);
            return bHasData;
        }

        internal static void Decode<T>(XmlNode srcnode, XmlNamespaceManager nsmgr, TMeasCond measCond, NoahObservableCollectionEx<T> curve)
            where T : NoahObjectsCommon, new()
        {
            if (srcnode == null)
                return;
            measCond.Decode(srcnode.SelectSingleNode("meascond", nsmgr), nsmgr);
            curve.Clear();
            foreach (XmlNode n in srcnode.SelectNodes("point", nsmgr))
            {
                var P = new T();
                P.Decode(n, nsmgr);
                curve.Add(P);
            }
            curve.Sort();
        }
    }

    /// <summary>
    /// One transaction of a record: the log lines written while it runs.
    /// </summary>
    public class NoahTransaction
    {
        private readonly List<string> _log = new List<string>();

        public IList<string> Log
        {
            get { return _log; }
        }

        public void AddLog(string text)
        {
            _log.Add(text);
        }
    }
}
