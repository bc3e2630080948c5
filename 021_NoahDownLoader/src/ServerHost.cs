using System;
using System.Threading;
using log4net;

namespace NoahDownLoader
{
    /// <summary>
    /// Host that owns the server instance and the thread it runs on.
    /// </summary>
    public class ServerHost : ServerHostBase
    {
        /// <summary>
        /// Thread and instance are kept together so StopService can reach both.
        /// </summary>
        Thread noahDownloadServerThread;
        NoahDownloadServer noahDownloadServer;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ServerHost()
        { }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteEventToWindowsLog(string strMyApp, string strEvent)
        { }

        /// <summary>
        /// Parses the (config-file based) time out and returns a corresponding timespan, if parsing fails it will return the given default timespan
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static TimeSpan GetTimeSpan(string timeOut, TimeSpan defaultTimeSpan)
        {
            return default(TimeSpan);
        }

        /// <summary>
        /// Called from the service's OnStop, which OnShutdown also calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StopService()
        { }//of StopService

    }//of class ServerHost
}//of namespace NoahDownLoader
