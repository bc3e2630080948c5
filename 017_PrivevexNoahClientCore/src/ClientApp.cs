using System;
using System.Runtime.CompilerServices;
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.ClientCore
{
    /// <summary>
    /// Starts and stops the client engine for its host (the client service).
    /// </summary>
    public class ClientApp
    {
        private NoahClient m_Client;

        /// <returns>true when the engine runs.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Start(string[] args, out INoahClient ncIF, out int InstanceID)
        {
            ncIF = null;
            InstanceID = 0;

            m_Client = new NoahClient();
            ClientRoot root = NoahClientSingleton.Instance.GetClientRoot(m_Client);
            if (root == null)
                return false;

            Global.g_Root = root;
            // A server not reached now is connected on a later ping.
            root.Connect();
            root.PingTimerEnable(true);

            ncIF = m_Client;
            InstanceID = m_Client.InstanceID;
            log4net.l.log.InfoFormat("ClientApp.Start({0}) InstanceID={1}", String.Join(" ", args ?? new string[0]), InstanceID);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            if (Global.g_Root != null) Global.g_Root.PingTimerEnable(false);
            if (Global.g_Root != null) Global.g_Root.Disconnect();
            Global.g_Root = null;
            log4net.l.log.Info("ClientApp.Stop()");
        }
    }
}
