/*
 * Starts and stops one NoahDownloadServer. The constructor takes the named host mutex and, only if
 * it gets it, creates the server, sets its retry interval from PauseTime, publishes it over TCP
 * remoting and runs its Start on a background thread. StopService undoes these steps and finally
 * releases the mutex through Dispose.
 */
using System;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using log4net;

namespace NoahDownLoader
{
    public class ServerHost : ServerHostBase
    {
        Thread noahDownloadServerThread;
        NoahDownloadServer noahDownloadServer;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ServerHost()
        {
            // Only one host serves at a time.
            NoahDownloadServer.MutexAquired = AcquireMutex();
            // Without the mutex no server is created, so StopService later finds
            // noahDownloadServer null and returns.
            if (!NoahDownloadServer.MutexAquired)
            {
                log4net.l.log.Error("NoahDownLoader server host is already running");
                return;
            }
            noahDownloadServer = new NoahDownloadServer();
            // PauseTime is read as TimeSpan text, so 00:05:00 gives five minutes; a missing or
            // unreadable value keeps the two-second default.
            noahDownloadServer.PauseTime = GetTimeSpan(ConfigurationManager.AppSettings["PauseTime"], noahDownloadServer.PauseTime);
            TwoWaysServerTerminal.StartListening(int.Parse(ConfigurationManager.AppSettings["RemotingPort"]), "NoahDownLoaderTcp", noahDownloadServer, "NoahDownloadServer");
            noahDownloadServerThread = new Thread(noahDownloadServer.Start);
            noahDownloadServerThread.IsBackground = true;
            noahDownloadServerThread.Start();
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteEventToWindowsLog(string strMyApp, string strEvent)
        { }

        /// <summary>
        /// Parses the (config-file based) time out and returns a corresponding timespan, if parsing fails it will return the given default timespan
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static TimeSpan GetTimeSpan(string timeOut, TimeSpan defaultTimeSpan)
        {
            TimeSpan timeSpan;
            // TryParse fails on null as well, so a missing setting also gives the default.
            return TimeSpan.TryParse(timeOut, out timeSpan) ? timeSpan : defaultTimeSpan;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StopService()
        {
            if (noahDownloadServer == null)
                return;
            noahDownloadServer.RunService = false;
            noahDownloadServer.KillTimer();
            noahDownloadServer.StopLocalHttpServer();
            // Join waits only for Start, which returns once the loop thread or timer is running;
            // the loop thread ends by itself after its next pause.
            noahDownloadServerThread.Join();
            RemotingServices.Disconnect(noahDownloadServer);
            // Both channel names are unregistered so a host created later in the same process can
            // register them again.
            foreach (string channelName in new[] { "NoahDownLoaderTcp", "NoahDownLoaderIpc" })
            {
                IChannel channel = ChannelServices.GetChannel(channelName);
                if (channel != null)
                    ChannelServices.UnregisterChannel(channel);
            }
            noahDownloadServer = null;
            Dispose();
        }//of StopService

    }//of class ServerHost
}//of namespace NoahDownLoader
