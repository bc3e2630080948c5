/*
 * Event data for a transfer: the kind of event, an error string and the job it concerns. All three
 * are set by the constructor and can be overwritten later through the properties.
 */
using System;

namespace NoahDownLoader
{
    public class TransferreArg : EventArgs
    {
        public enum TransEventTypes
        {
            Connecting,
            TransientError,
            DownLoadFinsihedOk,
            ErrorInDownload,
            DownloadModified,
            FileTransFerredOk
        }

        private TransEventTypes TransEvent;
        private string errorType;
        /// <summary>
        /// Typed as object, so receivers must cast it to the job type they expect.
        /// </summary>
        private object _Job;

        public TransferreArg(TransEventTypes transEventTypes, string error, object job)
        {
            TransEvent = transEventTypes;
            errorType = error;
            _Job = job;
        }

        public TransEventTypes EventType
        {
            get
            {
                return TransEvent;
            }
            set
            {
                TransEvent = value;
            }
        }
        /// <summary>
        /// Holds whatever string the sender passed, which may be null for events that are not
        /// errors.
        /// </summary>
        public string Error
        {
            get
            {
                return errorType;
            }
            set
            {
                errorType = value;
            }
        }
        public object jobObject
        {
            get
            {
                return _Job;
            }
            set
            {
                _Job = value;
            }
        }
    }
}
