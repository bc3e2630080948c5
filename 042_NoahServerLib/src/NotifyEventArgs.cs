using System;

namespace NoahServerLib
{
    /// <summary>
    /// An event the server sends to one client or to all of them.
    /// </summary>
    [Serializable]
    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs( int eventType, string param4 )
        {
            EventType = eventType;
            Param4 = param4;
        }

        public int EventType { get; private set; }

        public string Param4 { get; private set; }
    }
}
