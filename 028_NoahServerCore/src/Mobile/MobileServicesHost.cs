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
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoahServerLib;
using log4net;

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
    private static readonly ILog log = LogManager.GetLogger(typeof(MobileServicesHost));

    /// <summary>
    /// The server settings' key of the provisioning service's address (the cloud Web API).
    /// </summary>
    public const string PROVISIONINGSERVICEADDRESS = "ProvisioningServiceAddress";

    /// <summary>
    /// The settings' keys of the user this server signs in as at the provisioning service.
    /// </summary>
    public const string PROVISIONINGSERVICEUSERNAME = "ProvisioningServiceUserName";
    public const string PROVISIONINGSERVICEPASSWORD = "ProvisioningServicePassword";

    /// <summary>
    /// A message of the queue: its Label says what it asks (a connect, diagnostics, or a member of
    /// the server's data manager to invoke), its properties name the remote host, the member and
    /// the diagnostics; the arguments are its body (a JSON array). The answer goes to the queue
    /// in its ReplyTo, with its MessageId as CorrelationId, the result as JSON in the body and an
    /// Error property when it failed.
    /// </summary>
    public const string ConnectLabel = "Connect";
    public const string DiagnosticsLabel = "Diagnostics";
    public const string InvokeLabel = "Invoke";
    public const string RemoteHostIdProperty = "RemoteHostId";
    public const string MemberProperty = "Member";
    public const string DiagnosticsIdProperty = "DiagnosticsId";
    public const string ErrorProperty = "Error";

    /// <summary>
    /// The Member prefixes of the server's own data and of its action converters; other members
    /// are the data manager's.
    /// </summary>
    public const string ServerDataManagerMember = "ServerDataManager.";
    public const string ActionConvertMember = "ActionConvert.";

    /// <summary>
    /// The Member prefixes of the server's converting with its data types, of the events to its
    /// clients (and their notification categories) and of its mobile apps, kept by its REST API's
    /// AppPermissionsManager (loaded with the server's controllers).
    /// </summary>
    public const string ServerActionConverterMember = "ServerActionConverter.";
    public const string NotificationManagerMember = "NotificationManager.";
    public const string AppPermissionsManagerMember = "AppPermissionsManager.";
    private const string AppPermissionsManagerType = "Privevex.Noah.NoahServerRESTApi.Infrastructure.AppPermissions.AppPermissionsManager, Privevex.Noah.NoahServerRESTApi";

    /// <summary>
    /// The request that InvokeMember answers (the queue's thread parses one at a time), and the
    /// diagnostics requests whose results are still running.
    /// </summary>
    private BrokeredMessage _request;
    private readonly Dictionary<Guid, BrokeredMessage> _diagnosticsReplyTo = new Dictionary<Guid, BrokeredMessage>();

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
      InternalDispose(true);
      GC.SuppressFinalize(this);
    }

    private void InternalDispose(bool disposing)
    {
      if (_Disposed)
        return;
      if (disposing)
        CloseNoahMobileServices();
      _Disposed = true;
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
      if (!StartNoahMobileServices2())
        StartRestartNoahMobileThread();
    }

    /// <summary>
    /// wait ms seconds for session based service host to be closed, start a new thread for restart
    /// </summary>
    private void StartRestartNoahMobileThread()
    {
      // without a provisioning service there is nothing to retry: restart-services starts them once it is set
      using (ProvisioningClient provisioning = NewProvisioningClient())
        if (provisioning == null)
          return;
      lock (_servicehostLock)
      {
        if (RestartingThreadRunning || _Disposed || ExpectStopQueue)
          return;
        RestartingThreadRunning = true;
      }
      var thread = new Thread(() =>
      {
        try
        {
          while (true)
          {
            lock (_servicehostLock)
            {
              Monitor.Wait(_servicehostLock, RestartMobileServicesRetryTime);
              if (_Disposed || ExpectStopQueue)
                return;
            }
            log.InfoFormat("MobileServicesHost: restarting the mobile services after {0} ms", RestartMobileServicesRetryTime);
            if (StartNoahMobileServices2())
              return;
          }
        }
        finally
        {
          RestartingThreadRunning = false;
        }
      });
      thread.IsBackground = true;
      thread.Name = "RestartNoahMobileServices";
      thread.Start();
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
      ExpectStopQueue = false;
      try
      {
        ConnectionKeys keys = SetConnectionStatusForHost(true);
        if (keys == null)
        {
          log.Warn("MobileServicesHost: no connection keys for the remote host, the mobile services are not started");
          return false;
        }
        SetKeys(keys);
        TokenProvider tokenProvider = TokenProvider.CreateSharedAccessSignatureTokenProvider(_sbQueueName, _queueKey);
        SetUpMessageQueue(keys.RemoteHostID.ToString(), tokenProvider, _queueKey, _sbName);
        OpenRelayServiceBus();
        return true;
      }
      catch (Exception ex)
      {
        log.Error("MobileServicesHost: the mobile services did not start", ex);
        StopThreadRemoveQueue();
        return false;
      }
    }

    /// <summary>
    /// two kind of closings: clean closing at shut down. Exceptions are ignored in all situations. But:
    /// exceptions are ignored only when gracefull shutting down for an unexpected message queue shut down. 
    /// Queue is crashed, so it must be removed,
    /// </summary>
    private void StopThreadRemoveQueue()
    {
      QueueClient queueClient;
      lock (_servicehostLock)
      {
        queueClient = _queueClient;
        _queueClient = null;
        _queueDescription = null;
      }
      try
      {
        if (queueClient != null)
          queueClient.Close();
        if (!string.IsNullOrEmpty(_sbName) && !string.IsNullOrEmpty(_queueName))
          RemoveQueueAtServiceBus(new ConnectionKeys { SbName = _sbName, SbQueueName = _sbQueueName, QueueName = _queueName, QueueKey = _queueKey }, Guid.Parse(_remotehostId));
      }
      catch (Exception ex)
      {
        if (!ExpectStopQueue)
          log.Warn("MobileServicesHost: the queue was not removed: " + ex.Message);
      }
      Thread thread = _processMsgThread;
      if (thread != null && thread != Thread.CurrentThread)
        thread.Join(ThreadJoinTimeout);
      _processMsgThread = null;
    }

    /// <summary>
    /// called when something unexpected happen in the message queue
    /// </summary>
    internal void RemoveQueueRestartMobileServices()
    {
      log.WarnFormat("MobileServicesHost: the message queue of remote host {0} failed, restart in {1} ms", _remotehostId, RestartMobileServicesRetryTime);
      StopThreadRemoveQueue();
      HostClose(false);
      StartRestartNoahMobileThread();
    }

    /// <summary>
    /// set all keys and configuration values, called before msg queue and service host are opened
    /// </summary>
    private void SetKeys(ConnectionKeys keys)
    {
      _sbName = keys.SbName;
      _sbKey = keys.SbKey;
      _sbQueueName = keys.SbQueueName;
      _queueName = string.IsNullOrEmpty(keys.QueueName) ? CoreUtil.ServerSettings.Instance.QueueNamePreFix + keys.RemoteHostID : keys.QueueName;
      _queueKey = keys.QueueKey;
      _relayName = keys.RelayName;
      _relayListenPolicyKeyName = keys.RelayListenPolicyKeyName;
      _relayListenPolicyKey = keys.RelayListenPolicyKey;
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
      log.Error("MobileServicesHost: the relay service host faulted");
      HostClose(true);
    }

    private void _serviceHost_Closed(object sender, System.EventArgs e)
    {
      log.Info("MobileServicesHost: the relay service host closed");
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
      Uri address = ServiceBusEnvironment.CreateServiceUri("sb", sbName, string.Empty);
      var namespaceManager = new NamespaceManager(address, tokenProvider);
      lock (_servicehostLock)
      {
        // a queue made anew: what the clients sent before is thrown away
        if (namespaceManager.QueueExists(_queueName))
          namespaceManager.DeleteQueue(_queueName);
        var description = new QueueDescription(_queueName);
        TimeSpan timeToLive;
        if (TimeSpan.TryParse(CoreUtil.ServerSettings.Instance.QueueTimeOutDaysHoursMinsSec ?? "", out timeToLive))
          description.DefaultMessageTimeToLive = timeToLive;
        _queueDescription = namespaceManager.CreateQueue(description);
        _queueClient = MessagingFactory.Create(address, tokenProvider).CreateQueueClient(_queueName);
        _remotehostId = remoteId;
      }
      _processMsgThread = new Thread(ProcessMessages);
      _processMsgThread.IsBackground = true;
      _processMsgThread.Name = "NoahMobileMessageQueue";
      _processMsgThread.Start();
      log.InfoFormat("MobileServicesHost: queue {0} of remote host {1} at {2}", _queueName, remoteId, address);
    }

    public void ProcessMessages()
    {
      QueueClient queueClient = _queueClient;
      while (!ExpectStopQueue && queueClient != null)
      {
        BrokeredMessage message;
        try
        {
          message = queueClient.Receive(TimeSpan.FromSeconds(1));
        }
        catch (Exception ex)
        {
          if (ExpectStopQueue || queueClient.IsClosed)
            return;
          log.Error("MobileServicesHost: message queue error", ex);
          RemoveQueueRestartMobileServices();
          return;
        }
        if (message == null)
          continue;
        try
        {
          if (!ParseMessage(message))
            log.WarnFormat("MobileServicesHost: message {0} ({1}) not handled", message.MessageId, message.Label);
        }
        catch (Exception ex)
        {
          log.Error("MobileServicesHost: message " + message.MessageId + " failed", ex);
        }
      }
    }

    private bool ParseMessage(BrokeredMessage message)
    {
      object remoteId;
      if (!message.Properties.TryGetValue(RemoteHostIdProperty, out remoteId) || !string.Equals(remoteId as string, _remotehostId, StringComparison.OrdinalIgnoreCase))
        return false;
      Guid remoteHostId = Guid.Parse(_remotehostId);
      switch (message.Label)
      {
        case ConnectLabel:
          MobileConfig.Instance.StartInActivityTimer();
          SendAnswer(message, true, null);
          return true;
        case DiagnosticsLabel:
          object id;
          Guid diagnosticsId;
          if (!message.Properties.TryGetValue(DiagnosticsIdProperty, out id) || !Guid.TryParse(id as string, out diagnosticsId))
            return false;
          lock (_diagnosticsReplyTo)
            _diagnosticsReplyTo[diagnosticsId] = message;
          var thread = new Thread(() => RunDiagnostics(remoteHostId, diagnosticsId));
          thread.IsBackground = true;
          thread.Start();
          return true;
        case InvokeLabel:
          object member;
          if (!message.Properties.TryGetValue(MemberProperty, out member) || !(member is string))
            return false;
          if (!MobileConfig.Instance.IsActive)
          {
            SendAnswer(message, null, "The service app user is not connected.");
            return true;
          }
          MobileConfig.Instance.StartInActivityTimerFctEntry();
          string body = message.GetBody<string>();
          object[] arguments = string.IsNullOrEmpty(body) ? new object[0] : JArray.Parse(body).Cast<object>().ToArray();
          _request = message;
          InvokeMember(typeof(INoahDataManager).Assembly, typeof(INoahDataManager).FullName, (string)member, arguments);
          return true;
      }
	    return false;
    }

    private void RunDiagnostics(Guid remoteHostId, Guid diagnosticsId)
    {
      List<HealthInfo> results = RunProbes();
      foreach (HealthInfo info in results)
        log.InfoFormat("MobileServicesHost: diagnostics {0} of remote host {1}: {2} {3} {4}", diagnosticsId, remoteHostId, info.Name, info.IsHealthy ? "healthy" : "unhealthy", info.Message);
      BrokeredMessage request;
      lock (_diagnosticsReplyTo)
      {
        if (!_diagnosticsReplyTo.TryGetValue(diagnosticsId, out request))
          return;
        _diagnosticsReplyTo.Remove(diagnosticsId);
      }
      SendAnswer(request, results, null);
    }

    private void InvokeMember(Assembly assembly, string typeName, string memberName, object[] arguments)
    {
      string error;
      // in the host's child domain the data manager is a proxy, and its Task members and data
      // objects do not cross the domain: the server's domain invokes and answers with JSON
      var invoker = AppDomain.CurrentDomain.GetData(LocalMobileServicesManager.InvokerKey) as DataManagerInvoker;
      if (ServerCore.Current == null && invoker != null)
      {
        string json = invoker.Invoke(typeName, memberName, JsonConvert.SerializeObject(arguments), out error);
        SendAnswer(_request, json == null ? null : JToken.Parse(json), error);
        return;
      }
      object result = InvokeOnDataManager(assembly, typeName, memberName, arguments, out error);
      SendAnswer(_request, result, error);
    }

    /// <summary>
    /// The member's result as data contracts, or null and the error.
    /// </summary>
    internal static object InvokeOnDataManager(Assembly assembly, string typeName, string memberName, object[] arguments, out string error)
    {
      object result = null;
      error = null;
      try
      {
        Type type = assembly.GetType(typeName, true);
        // The server's data manager; null while the server core has none.
        IServerManager serverManager = ServerManager;
        object target = serverManager != null ? serverManager.NoahDataManager : null;
        // "ServerDataManager.<member>": the server's own data; "ActionConvert.<member>": its action converters
        if (memberName.StartsWith(ServerDataManagerMember))
        {
          memberName = memberName.Substring(ServerDataManagerMember.Length);
          type = typeof(IServerDataManager);
          target = serverManager != null ? serverManager.ServerDataManager : null;
          if (target == null)
            throw new InvalidOperationException("The server has no server data manager.");
        }
        else if (memberName.StartsWith(ActionConvertMember))
        {
          memberName = memberName.Substring(ActionConvertMember.Length);
          type = typeof(PRIVEVEX.Noah.CommonUtil.ActionConvert);
          target = null;
        }
        else if (memberName.StartsWith(ServerActionConverterMember))
        {
          memberName = memberName.Substring(ServerActionConverterMember.Length);
          type = typeof(CoreHelper.ServerActionConverter);
          target = null;
        }
        else if (memberName.StartsWith(NotificationManagerMember))
        {
          memberName = memberName.Substring(NotificationManagerMember.Length);
          type = typeof(NotificationManager);
          target = serverManager != null ? serverManager.NotificationManager : null;
          if (target == null)
            throw new InvalidOperationException("The server has no notification manager.");
        }
        else if (memberName.StartsWith(AppPermissionsManagerMember))
        {
          memberName = memberName.Substring(AppPermissionsManagerMember.Length);
          type = Type.GetType(AppPermissionsManagerType, true);
          target = Activator.CreateInstance(type);
        }
        else if (target == null)
          throw new InvalidOperationException("The server has no data manager.");
        // of the overloads with as many parameters, the first that the arguments convert to; the
        // data manager's own public members after those of its interface
        MethodInfo method = null;
        ParameterInfo[] parameters = null;
        object[] values = null;
        IEnumerable<MethodInfo> methods = type.GetMethods();
        if (target != null)
          methods = methods.Concat(target.GetType().GetMethods());
        foreach (MethodInfo candidate in methods.Where(m => m.Name == memberName && m.GetParameters().Length == arguments.Length))
        {
          method = candidate;
          parameters = candidate.GetParameters();
          values = new object[parameters.Length];
          try
          {
            for (int i = 0; i < parameters.Length; i++)
            {
              Type parameterType = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
              var token = arguments[i] as JToken;
              values[i] = token != null ? FromDataContract(token, parameterType, target as INoahDataManager) : arguments[i];
            }
            break;
          }
          catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is ArgumentException || ex is InvalidCastException)
          {
            values = null;
          }
        }
        if (method == null)
          throw new MissingMethodException(typeName, memberName);
        if (values == null)
          throw new ArgumentException("The arguments do not fit " + memberName + ".");
        result = method.Invoke(target, values);
        var task = result as System.Threading.Tasks.Task;
        if (task != null)
        {
          task.Wait();
          result = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
        }
        else if (method.ReturnType == typeof(void))
        {
          // a member that answers through its out parameters: their values
          result = parameters.Where(pi => pi.IsOut || pi.ParameterType.IsByRef).Select(pi => ToDataContract(values[pi.Position])).ToList();
        }
        result = ToDataContract(result);
      }
      catch (TargetInvocationException ex)
      {
        error = ex.InnerException.Message;
      }
      catch (AggregateException ex)
      {
        error = ex.InnerException.Message;
      }
      catch (Exception ex)
      {
        error = ex.Message;
      }
      return result;
    }
    
    private List<HealthInfo> RunProbes()
    {
      var runner = new ProbeRunner<HealthInfo>();
      runner.AddProbe(new HealthProbe("MessageQueue", () =>
      {
        if (_queueClient == null || _queueClient.IsClosed)
          return "The message queue is closed.";
        var namespaceManager = new NamespaceManager(ServiceBusEnvironment.CreateServiceUri("sb", _sbName, string.Empty), TokenProvider.CreateSharedAccessSignatureTokenProvider(_sbQueueName, _queueKey));
        return namespaceManager.QueueExists(_queueName) ? null : "The queue " + _queueName + " is not at the Service Bus.";
      }));
      runner.AddProbe(new HealthProbe("ProvisioningService", () =>
      {
        using (ProvisioningClient client = NewProvisioningClient())
        {
          if (client == null)
            return "No provisioning service is set.";
          return client.GetConnectionKeys(Guid.Parse(_remotehostId)) != null ? null : "The provisioning service does not know the remote host " + _remotehostId + ".";
        }
      }));
      runner.AddProbe(new HealthProbe("DataManager", () =>
      {
        IServerManager serverManager = ServerManager;
        return serverManager != null && serverManager.NoahDataManager != null ? null : "The server has no data manager.";
      }));
      return runner.RunProbes();
    }
    #endregion

    #region local helper functions

    /// <summary>
    /// Open the service host for the SasKey (TCP/HTTP)
    /// </summary>
    public void OpenRelayServiceBusSASKey()
    {
      // The relay's endpoint serves the host's service contract, which this build does not hold:
      // the requests come through the message queue, and their answers go to the queues they name.
      log.InfoFormat("MobileServicesHost: relay {0} at {1} not opened: no service contract for it", _relayName, _sbName);
    }

    public void OpenRelayServiceBus()
    {
      if (!string.IsNullOrEmpty(_relayName) && !string.IsNullOrEmpty(_relayListenPolicyKey))
        OpenRelayServiceBusSASKey();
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
      log.InfoFormat("MobileServicesHost: relay {0} connecting", _relayName);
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
      ServiceHost host = _serviceHost;
      _serviceHost = null;
      if (host == null)
        return;
      try
      {
        if (host.State != CommunicationState.Closed)
          host.Close();
      }
      catch (Exception ex)
      {
        host.Abort();
        if (restartNoahMobileOnException)
        {
          log.Warn("MobileServicesHost: the relay service host did not close: " + ex.Message);
          StartRestartNoahMobileThread();
        }
      }
    }

    private void CloseNoahMobileServices()
    {
      lock (_servicehostLock)
      {
        ExpectStopQueue = true;
        Monitor.PulseAll(_servicehostLock);
      }
      StopThreadRemoveQueue();
      HostClose(false);
      SetConnectionStatusForHost(false);
    }

    static ProvisioningClient NewProvisioningClient()
    {
      string address = null, userName = null, password = null;
      try
      {
        var settings = new Privevex.Utility.SettingsCollection();
        settings.Load(Path.Combine(CoreUtil.ServerSettings.Instance.SettingsPath, CoreUtil.ServerSettings.Instance.SettingsFileName));
        address = settings.Read(PROVISIONINGSERVICEADDRESS, null) as string;
        userName = settings.Read(PROVISIONINGSERVICEUSERNAME, null) as string;
        password = settings.Read(PROVISIONINGSERVICEPASSWORD, null) as string;
      }
      catch (Exception ex)
      {
        log.Warn("MobileServicesHost: the settings were not read: " + ex.Message);
      }
      if (string.IsNullOrEmpty(address))
        return null;
	    return new ProvisioningClient(new Uri(address.EndsWith("/") ? address : address + "/"), userName, password);
    }

    private static void RemoveQueueAtServiceBus(ConnectionKeys keys, Guid remoteId)
    {
      var namespaceManager = new NamespaceManager(ServiceBusEnvironment.CreateServiceUri("sb", keys.SbName, string.Empty), TokenProvider.CreateSharedAccessSignatureTokenProvider(keys.SbQueueName, keys.QueueKey));
      if (namespaceManager.QueueExists(keys.QueueName))
        namespaceManager.DeleteQueue(keys.QueueName);
      log.InfoFormat("MobileServicesHost: queue {0} of remote host {1} removed", keys.QueueName, remoteId);
    }

    public static ConnectionKeys SetConnectionStatusForHost(bool isOnline)
    {
      if (!isOnline)
      {
        log.InfoFormat("MobileServicesHost: remote host {0} offline", _remotehostId);
        return null;
      }
      using (ProvisioningClient client = NewProvisioningClient())
      {
        if (client == null)
        {
          log.Warn("MobileServicesHost: no provisioning service is set (" + PROVISIONINGSERVICEADDRESS + ")");
          return null;
        }
        var reader = new RemoteHostConfigReader();
        RemoteHostConfig config = null;
        try
        {
          config = reader.GetRemoteHostConfig(hostConfigPath);
        }
        catch (Exception ex)
        {
          log.Warn("MobileServicesHost: the remote host configuration was not read: " + ex.Message);
        }
        if (config == null)
        {
          MobileCnf mobileCnf = CoreUtil.ServerSettings.Instance.MobileCnf;
          config = client.NewRemoteHostConfig(mobileCnf != null && !string.IsNullOrEmpty(mobileCnf.HostName) ? mobileCnf.HostName : Environment.MachineName);
          try
          {
            reader.SaveRemoteHostConfig(config, hostConfigPath);
          }
          catch (Exception ex)
          {
            log.Warn("MobileServicesHost: the remote host configuration was not saved: " + ex.Message);
          }
        }
        _remotehostId = config.RemoteHostID.ToString();
        log.InfoFormat("MobileServicesHost: remote host {0} online", _remotehostId);
	      return client.GetConnectionKeys(config.RemoteHostID);
      }
    }

    private static void ConnectionBehavior_Online(object sender, System.EventArgs e)
    {
      log.InfoFormat("MobileServicesHost: relay of remote host {0} online", _remotehostId);
    }

    private static void ConnectionBehavior_Offline(object sender, System.EventArgs e)
    {
      log.InfoFormat("MobileServicesHost: relay of remote host {0} offline", _remotehostId);
    }


    /// <summary>
    /// The server's managers: the server core's, or in the host's child domain the proxy that
    /// LocalMobileServicesManager hands it.
    /// </summary>
    private static IServerManager ServerManager
    {
      get
      {
        ServerCore core = ServerCore.Current;
        if (core != null)
          return core.ServerManager;
        return AppDomain.CurrentDomain.GetData(LocalMobileServicesManager.ServerManagerKey) as IServerManager;
      }
    }

    /// <summary>
    /// Answers a request at the queue that it names.
    /// </summary>
    private void SendAnswer(BrokeredMessage request, object result, string error)
    {
      if (request == null || string.IsNullOrEmpty(request.ReplyTo))
        return;
      var answer = new BrokeredMessage(JsonConvert.SerializeObject(result));
      answer.CorrelationId = request.MessageId;
      answer.Label = request.Label;
      answer.Properties[RemoteHostIdProperty] = _remotehostId;
      object diagnosticsId;
      if (request.Properties.TryGetValue(DiagnosticsIdProperty, out diagnosticsId))
        answer.Properties[DiagnosticsIdProperty] = diagnosticsId;
      if (error != null)
        answer.Properties[ErrorProperty] = error;
      try
      {
        Uri address = ServiceBusEnvironment.CreateServiceUri("sb", _sbName, string.Empty);
        MessagingFactory.Create(address, TokenProvider.CreateSharedAccessSignatureTokenProvider(_sbQueueName, _queueKey)).CreateQueueClient(request.ReplyTo).Send(answer);
      }
      catch (Exception ex)
      {
        log.Warn("MobileServicesHost: the answer to " + request.MessageId + " was not sent: " + ex.Message);
      }
    }

    /// <summary>
    /// The Noah data object of an argument that comes as a data contract (a patient to update
    /// keeps what the contract does not carry), else the argument as its parameter's type.
    /// </summary>
    private static object FromDataContract(JToken token, Type parameterType, INoahDataManager dataManager)
    {
      if (token.Type == JTokenType.Null)
        return token.ToObject(parameterType);
      if (parameterType == typeof(NoahDataObjects.Patient))
      {
        var model = token.ToObject<NoahPatientModel>();
        NoahDataObjects.Patient updatesrc = model.Id != 0 && dataManager != null ? dataManager.GetPatientAsync(model.Id).Result : null;
        return DataContractSupport.CreateFromNoahPatientModel(model, updatesrc, null);
      }
      if (parameterType == typeof(NoahDataObjects.Action))
        return DataContractSupport.CreateFromNoahActionModel(token.ToObject<NoahActionModel>());
      if (parameterType == typeof(NoahDataObjects.FastView))
        return DataContractSupport.CreateFromNoahFastViewModel(token.ToObject<NoahFastViewModel>());
      return token.ToObject(parameterType);
    }

    /// <summary>
    /// The data contracts of the Noah data objects in a result (lists item by item).
    /// </summary>
    private static object ToDataContract(object o)
    {
      if (o is NoahDataObjects.Patient)
        return DataContractSupport.CreateFromNoah4Patient((NoahDataObjects.Patient)o, null);
      if (o is NoahDataObjects.User)
        return DataContractSupport.CreateFromNoah4User((NoahDataObjects.User)o);
      if (o is NoahDataObjects.Session)
        return DataContractSupport.CreateFromNoah4Session((NoahDataObjects.Session)o);
      if (o is NoahDataObjects.Action)
        return DataContractSupport.CreateFromNoah4Action((NoahDataObjects.Action)o, null);
      if (o is NoahDataObjects.FastView)
        return DataContractSupport.CreateFromNoah4FastView((NoahDataObjects.FastView)o);
      if (o is IEnumerable && !(o is string) && !(o is byte[]))
        return ((IEnumerable)o).Cast<object>().Select(ToDataContract).ToList();
      return o;
    }
    #endregion
  }
}
