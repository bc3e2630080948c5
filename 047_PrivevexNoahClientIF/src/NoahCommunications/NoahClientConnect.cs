using System;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;

namespace Privevex.Noah.ClientIF.NoahCommunications
{
    /// <summary>
    /// A program's connection to the Noah client of this machine: Connect hands out the client
    /// and an instance id; the client core, utility registration and Disconnect take that id.
    /// The client's settings and the registered utilities are kept in the registry under
    /// HKEY_LOCAL_MACHINE\SOFTWARE\PRIVEVEX\NOAH.
    /// </summary>
    public class NoahClientConnect
    {
        public const string NoahRegistryKey = "SOFTWARE\\PRIVEVEX\\NOAH";
        public const string UtilitiesRegistryKey = NoahRegistryKey + "\\Utilities";

        /// <summary>
        /// The server's default remoting port (Server_8085_Remoting.config).
        /// </summary>
        public const int DefaultServerPort = 8085;

        private static int s_LastInstanceID = 0;

        private ClientConnection m_Client;

        public INoahClient Connect(out int InstanceID)
        {
            m_Client = new ClientConnection(Interlocked.Increment(ref s_LastInstanceID));
            InstanceID = m_Client.InstanceID;
            return m_Client;
        }

        public IClientCore GetClientCore(int InstanceID)
        {
            return CheckConnected(InstanceID);
        }

        /// <summary>
        /// Registers a program as a utility of Noah: its company, kind, full path and the
        /// arguments Noah starts it with. An existing registration of the name is replaced.
        /// </summary>
        public void RegisterUtility(int InstanceID, string CompanyName, string UtilityName, NoahAppType UtilityType, string ExePath, string CmdLineArgs)
        {
            CheckConnected(InstanceID);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UtilitiesRegistryKey + "\\" + UtilityName))
            {
                key.SetValue("Company", CompanyName ?? "");
                key.SetValue("Type", (int)UtilityType, RegistryValueKind.DWord);
                key.SetValue("Path", ExePath);
                key.SetValue("CmdLineArgs", CmdLineArgs ?? "");
            }
        }

        /// <summary>
        /// Removes a utility's registration; a name not registered is left as it is.
        /// </summary>
        public void UnregisterUtility(int InstanceID, string UtilityName)
        {
            CheckConnected(InstanceID);
            Registry.LocalMachine.DeleteSubKeyTree(UtilitiesRegistryKey + "\\" + UtilityName, false);
        }

        /// <summary>
        /// Ends the instance; another id, or a second call, does nothing.
        /// </summary>
        public void Disconnect(int InstanceID)
        {
            if (m_Client != null && m_Client.InstanceID == InstanceID)
            {
                m_Client = null;
            }
        }

        private ClientConnection CheckConnected(int InstanceID)
        {
            if (m_Client == null || m_Client.InstanceID != InstanceID)
            {
                throw new InvalidOperationException(string.Format("Instance {0} is not connected to Noah.", InstanceID));
            }
            return m_Client;
        }

        private class ClientConnection : INoahClient, IClientCore
        {
            public readonly int InstanceID;

            public ClientConnection(int instanceID)
            {
                InstanceID = instanceID;
            }

            public string ServerName
            {
                get
                {
                    string name = Convert.ToString(ReadSetting("ServerName"));
                    return string.IsNullOrEmpty(name) ? "localhost" : name;
                }
            }

            public int ServerPort
            {
                get
                {
                    object port = ReadSetting("ServerPort");
                    return port == null ? DefaultServerPort : Convert.ToInt32(port);
                }
            }

            public void ConnectServer(string serverName, int port, int timeout)
            {
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult result = client.BeginConnect(serverName, port, null, null);
                    if (!result.AsyncWaitHandle.WaitOne(timeout))
                    {
                        throw new TimeoutException(string.Format("No answer from {0}:{1} within {2} ms.", serverName, port, timeout));
                    }
                    client.EndConnect(result);
                }
            }

            private static object ReadSetting(string name)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(NoahRegistryKey))
                {
                    return key == null ? null : key.GetValue(name);
                }
            }
        }
    }
}
