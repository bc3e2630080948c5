using System;

namespace NoahServerLib
{
    /// <summary>
    /// An event the server sends to one client or to all of them.
    /// </summary>
    [Serializable]
    public class NotifyEventArgs : EventArgs
    {
    }
}
