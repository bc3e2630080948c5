using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.ServiceModel;
using NoahDataInterfaces;
using NoahDataObjects;
using System.Reflection;
using Action = System.Action;
using NoahServerCloudProvisioning;
using DiagnosticsDefinitions;
using NoahServerPublic.Model;
using System.ServiceModel.Web;
using System.ServiceModel.Description;
using System.Collections;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;

namespace NoahServerCore.Mobile
{
  /// <summary>
  /// HyPNOS Host Adapter: exposes an HyPNOS ServiceHost at ServiceBus/AppFabric for
  /// external use within a connection sharing relay scenario dependent
  /// on the actual use case. A cloud based HyPNOS host can provide a web app.
  /// A Noah EMR based HyPNOS host  uses a relay to the local HyPNOS inside the noah server.
  /// </summary>
  public class MobileServicesHost : IDisposable
  {
#region temporary placeholders
    /// <summary>
    /// These statics are shared by all MobileServicesHost instances in the AppDomain, not held per
    /// host.
    /// </summary>
    private static object _servicehostLock = new object();
    private static QueueClient _queueClient = null;
    private static QueueDescription _queueDescription = null;
    // hold the last used remoteHostId for log message
    private static string _remotehostId = string.Empty;
#endregion
    private static string alternateConfigFile = "";
    /// <summary>
    /// Computed once when the type is initialised, so a later change to alternateConfigFile does
    /// not change this path.
    /// </summary>
    private static string hostConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("", Path.DirectorySeparatorChar, alternateConfigFile));
    private bool RestartingThreadRunning = false;

    /// <summary>
    /// For clean closing of mobile services and removing queue at service bus (called by syz bus)
    /// </summary>
    private bool ExpectStopQueue = false;

    /// <summary>
    /// number of ms the host should wait to restart host after a message queue exception
    /// </summary>
    static int RestartMobileServicesRetryTime = CoreUtil.ServerSettings.Instance.RestartMobileServicesRetryTime;

    #region Dispose mechanism
    private bool _Disposed = false;
    public void Dispose()
    {
    }

    private void InternalDispose(bool disposing)
    {
	    return;
    }
    #endregion


    private Thread _processMsgThread;

    private int ThreadJoinTimeout = 300;

    /// <summary>
    /// constructor
    /// </summary>
    public MobileServicesHost()
    {
    }

    /// <summary>
    /// public method to start the Noah Mobile Services
    /// </summary>
    public void StartNoahMobileServices()
    {
    }

    /// <summary>
    /// wait ms seconds for session based service host to be closed, start a new thread for restart
    /// </summary>
    private void StartRestartNoahMobileThread()
    {
    }

    #region queue and endpoint setting functions

    /// <summary>
    /// These connection values belong to the instance, unlike the static queue client above, so
    /// each host keeps its own set.
    /// </summary>
    string _sbName;
    string _sbKey;
    string _sbQueueName;
    string _queueName;
    string _queueKey;
    string _relayName;
    string _relayListenPolicyKeyName;
    string _relayListenPolicyKey;

    /// <summary>
    /// not used anymore
    /// </summary>
    internal void RestartNoahMobileServicesThread()
    {
    }

    public bool StartNoahMobileServices2()
    {
	    return true;
    }

    /// <summary>
    /// two kind of closings: clean closing at shut down. Exceptions are ignored in all situations. But:
    /// exceptions are ignored only when gracefull shutting down for an unexpected message queue shut down. 
    /// Queue is crashed, so it must be removed,
    /// </summary>
    private void StopThreadRemoveQueue()
    {
    }

    /// <summary>
    /// called when something unexpected happen in the message queue
    /// </summary>
    internal void RemoveQueueRestartMobileServices()
    {
    }

    /// <summary>
    /// set all keys and configuration values, called before msg queue and service host are opened
    /// </summary>
    private void SetKeys(ConnectionKeys keys)
    {
    }

    /// <summary>
    /// Exception during the operating life of a host
    /// </summary>
    /// <exception cref="System.ServiceModel.FaultException">
    /// Another NoahEMR server application is already available to service requests on the client.</exception>
    /// <exception cref="System.Net.WebException">
    /// A resource required to complete this request could not be processed.</exception>
    /// <exception cref="Microsoft.ServiceModel.ServiceHandling.AuthenticationException">
    /// Could not authenticate with the Service Bus</exception>
    private void _serviceHost_Faulted(object sender, System.EventArgs e)
    {
    }

    private void _serviceHost_Closed(object sender, System.EventArgs e)
    {
    }

    #endregion

    #region message queue handling functions

    /// <summary>
    /// The message queue receives messages from client listens all the time
    /// each message over all is parsed in the message queue;
    /// a message has a connect state, and data messages
    /// Not expensive parsing operations within the queue,
    /// Expansive operations as running diagnostics inside the preferences
    /// thread
    /// Receiving messages from client: throw away all formerly received data messages in the message queue
    /// key settings for a message
    /// </summary>
    private void SetUpMessageQueue(string remoteId, TokenProvider tokenProvider, string queueKey, string sbName)
    {
    }

    public void ProcessMessages()
    {
    }

    private bool ParseMessage(BrokeredMessage message)
    {
	    return true;
    }

    private void RunDiagnostics(Guid remoteHostId, Guid diagnosticsId)
    {
    }

    private void InvokeMember(Assembly assembly, string typeName, string memberName, object[] arguments)
    {
    }
    
    private List<HealthInfo> RunProbes()
    {
	    return null;
    }
    #endregion

    #region local helper functions

    /// <summary>
    /// Open the service host for the SasKey (TCP/HTTP)
    /// </summary>
    public void OpenRelayServiceBusSASKey()
    {
    }

    public void OpenRelayServiceBus()
    {
    }

    ServiceHost _serviceHost;

    /// <summary>
    /// Anyone may read the host, but only code in this assembly can replace it.
    /// </summary>
    public ServiceHost Host
    {
      get { return _serviceHost; }
      internal set { _serviceHost = value; }
    }

    /// <summary>
    /// Progress handler for the service start operation.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event arguments.</param>
    private void connectionBehavior_Connecting(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Closes the service host.
    /// on an restart of noah mobile, this function must not write to the log, as the logfile is not needed
    /// the service does not need to stop itself
    /// </summary>
    /// <exception cref="System.TimeoutException">
    /// The Service Bus host close exceeds the TimeOut setting in Agent.Config (defaults to 1 minute)</exception>
    /// <exception cref="System.ServiceModel.CommunicationException">
    /// A communication issue with the messaging service occurred while closing the host.</exception>
    /// <exception cref="System.ServiceModel.CommunicationObjectFaultedException">
    /// Host is not in a valid state for closing, usually means the host was open for an extended period of time and the
    /// failure was not handled.</exception>
    /// <exception cref="System.Net.WebException">
    /// A resource required to complete this request (such as the network is down) is not available.</exception>

    internal void HostClose(bool restartNoahMobileOnException)
    {
    }

    private void CloseNoahMobileServices()
    {
    }

    static ProvisioningClient NewProvisioningClient()
    {
	    return null;
    }

    private static void RemoveQueueAtServiceBus(ConnectionKeys keys, Guid remoteId)
    {
    }

    public static ConnectionKeys SetConnectionStatusForHost(bool isOnline)
    {
	    return null;
    }

    private static void ConnectionBehavior_Online(object sender, System.EventArgs e)
    {
    }

    private static void ConnectionBehavior_Offline(object sender, System.EventArgs e)
    {
    }

    #endregion
  }
}
