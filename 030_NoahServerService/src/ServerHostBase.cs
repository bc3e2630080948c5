using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace NoahServerService
{
    /// <summary>
    /// Base for server hosts; holds the process-wide mutex state in static fields, so every
    /// instance shares it.
    /// </summary>
    public class ServerHostBase : IDisposable
    {
        private static Mutex serverHostMutex;
        private static bool serverHosting;

        /// <summary>
        /// Acquires the mutex object.
        /// </summary>
        /// <returns>true if mutex acquired false otherwise.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected static bool AcquireMutex()
        {
            if( serverHostMutex == null )
                serverHostMutex = new Mutex( false, "Global\\" + NoahServerLib.ServerPrefs.ServerServiceName );
            try
            {
                serverHosting = serverHostMutex.WaitOne( 0 );
            }
            catch( AbandonedMutexException )
            {
                // The last owner ended without releasing it: the mutex is ours now.
                serverHosting = true;
            }
            return serverHosting;
        }

        /// <summary>
        /// Releases the acquired mutex object
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected static void ReleaseMutex()
        {
            if( serverHosting )
            {
                serverHosting = false;
                serverHostMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public virtual void Dispose()
        {
        }
    }
}
