/*
 * Guards against running two server hosts at once with a named mutex kept in static fields, shared
 * by every host in the process. AcquireMutex tries without waiting, and Dispose releases the mutex
 * only if this process holds it.
 */
using System;
using System.Configuration.Install;
using System.Threading;
using log4net;

namespace NoahDownLoader
{
    public class ServerHostBase : IDisposable
    {

        static Mutex serverHostMutex;
        static bool serverHosting;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static bool AcquireMutex()
        {
            if (serverHostMutex == null)
            {
                // Created once and not owned at creation; later calls reuse it.
                serverHostMutex = new Mutex(false, "NoahDownLoaderServerHost");
            }
            serverHosting = serverHostMutex.WaitOne(0);
            return serverHosting;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static void ReleaseMutex()
        {
            // The flag is cleared first, so a second Dispose does nothing; ReleaseMutex requires
            // the calling thread to own the mutex.
            if (serverHosting)
            {
                serverHosting = false;
                serverHostMutex.ReleaseMutex();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Dispose()
        {
            ReleaseMutex();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ServerHostBase()
        {
        }

    }// ende von ServerHostBase

} // ende namespace NoahDownLoader
