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
