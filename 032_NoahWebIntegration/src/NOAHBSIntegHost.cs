/*
 * Runs as a Windows service, or is driven directly through Open and Close, hosting the NOAHBSWeb
 * web service object and, when enabled, the NoahPatientRecordTransfer service, and passing their
 * callbacks on through its own public events. OnStart picks its settings, either those handed to
 * Open or those read from the settings file. It then builds a ServiceHost in code from the
 * configured endpoints, one binding at a time through GetEndpointObj, or hands the service object
 * to NoahServiceHost; in both cases the private forwarders are attached before the host opens. The
 * patient record host is opened afterwards on its own port, with streamed transfer requested.
 * OnStop closes whichever hosts were created, and the remaining public methods are thin calls into
 * NoahBSIntegServerDblayer for inbox data.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Xml;
using log4net;
using NOAHBSIntegServerDBCore;

namespace NoahWebIntegration
{
    /// <summary>
    /// Owns the two service objects, created in the constructor and reused by every start; code
    /// that holds this host subscribes to the public events below to answer the web service's
    /// callbacks, because the private forwarders return default values when nothing is subscribed.
    /// </summary>
    public class NOAHBSIntegHost : ServiceBase
    {
        #region Delegates

        /// <summary>
        /// Each of these signatures matches one private forwarder below, which raises the event of
        /// that type with its arguments unchanged and returns the handler's result to the service
        /// object.
        /// </summary>
        public delegate string delBesQuery(string businesssystemuser, string data);

        public delegate void delHaltTransmitter(bool bHalt);

        public delegate bool delCancelJob(string jobid);

        public delegate bool delResendJob(string jobid);

        public delegate JobStatus[] delStatusJob(string jobid);

        public delegate void PatientDataReceived(object obj, PatientDataReceivedArg e);

        public delegate int PatientRecordReceived(object obj, PatientRecordTransferArg e);

        public delegate byte[] PatientRecordTransfer(object obj, PatientRecordTransferArg e);

        #endregion

        /// <summary>
        /// Raised by _noahBsWeb_doBesQuery; the web service gets null when no handler is attached,
        /// and with several handlers only the last one's return value is used, as with any
        /// multicast delegate.
        /// </summary>
        public event delBesQuery doBesQuery;

        public event delHaltTransmitter doHaltTransmitter;

        /// <summary>
        /// The results of doCancelJob and doResendJob go back to the web service as they are;
        /// without a handler the forwarders answer false.
        /// </summary>
        public event delCancelJob doCancelJob;

        public event delResendJob doResendJob;

        /// <summary>
        /// Without a handler the status forwarder answers null rather than an empty array.
        /// </summary>
        public event delStatusJob doStatusJob;

        public event PatientDataReceived PatientDataImported;

        /// <summary>
        /// Raised for records arriving through the patient record transfer service; with no handler
        /// the forwarder returns -1.
        /// </summary>
        public event PatientRecordReceived aPatientRecordReceived;

        /// <summary>
        /// Supplies the bytes of a record requested through the transfer service; with no handler
        /// the forwarder returns null.
        /// </summary>
        public event PatientRecordTransfer aPatientRecordTranfered;

        /// <summary>
        /// Creates the same service objects and address template as the parameterless constructor,
        /// but neither calls InitializeComponent nor creates NOAHBSIntegMain, and mgr is not
        /// stored; ServiceName is therefore not set by this class on a host built this way.
        /// </summary>
        public NOAHBSIntegHost(NoahWebIntegrationManager mgr)
        {
            _noahBsWeb = new NOAHBSWeb();
            _noahPatientRecordTransfer = new NoahPatientRecordTransfer();
            _DefaultAddress = "http://{0}/NoahBiometricBsIntegration";
        }

        /// <summary>
        /// InitializeComponent sets the service name, then NOAHBSIntegMain is given this host; a
        /// failure there is only logged, leaving _noahBSIntegMain null while the host can still be
        /// opened.
        /// </summary>
        public NOAHBSIntegHost()
        {
            _noahBsWeb = new NOAHBSWeb();
            _noahPatientRecordTransfer = new NoahPatientRecordTransfer();
            _DefaultAddress = "http://{0}/NoahBiometricBsIntegration";
            InitializeComponent();
            try
            {
                _noahBSIntegMain = new NOAHBSIntegMain(this);
            }
            catch (Exception e)
            {
                log4net.l.log.ErrorFormat("NoahBSIntegMain-> exception = {0}; stack = {1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Finalizer path; InternalDispose(false) does no work, since the event unhooking runs only
        /// when disposing.
        /// </summary>
        ~NOAHBSIntegHost()
        {
            // Do not re-create Dispose clean-up code here. 
            // Calling Dispose(false) is optimal for readability and maintainability.
            InternalDispose(false);
        }

        /// <summary>
        /// Hides ServiceBase.Dispose rather than overriding it, so it runs only when called through
        /// a NOAHBSIntegHost reference; base.Dispose then reaches the Dispose(bool) override below,
        /// which releases the designer container.
        /// </summary>
        public new void Dispose()
        {
            InternalDispose(true);
            base.Dispose();
        }

        /// <summary>
        /// Detaches the six forwarders from _noahBsWeb so the web service object no longer
        /// references this host, then suppresses finalization; the hosts themselves are not closed
        /// here, Close or OnStop does that.
        /// </summary>
        private void InternalDispose(bool disposing)
        {
            if (disposing)
            {
                _noahBSIntegMain = null;

                if (_noahBsWeb != null)
                {
                    _noahBsWeb.PatientDataImported -= _noahBsWeb_PatientDataImported;
                    _noahBsWeb.doBesQuery -= _noahBsWeb_doBesQuery;
                    _noahBsWeb.doHaltTransmitter -= _noahBsWeb_doHaltTransmitter;
                    _noahBsWeb.doCancelJob -= _noahBsWeb_doCancelJob;
                    _noahBsWeb.doResendJob -= NoahBsWebOnDoResendJob;
                    _noahBsWeb.doStatusJob -= NoahBsWebOnDoStatusJob;
                }
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Entry point for running outside the service manager: settings given here make OnStart
        /// skip reading the settings file. patientRecordTransferSettings should not be null, since
        /// OnStart reads its EnablePatientRecordTransfer flag.
        /// </summary>
        public void Open(ConfigurationSettings settings, PatientRecordTransferSettings patientRecordTransferSettings)
        {
            _settings = settings;
            _patientRecordTransferSettings = patientRecordTransferSettings;
            OnStart(null);
        }

        /// <summary>
        /// Opens the main host, then the patient record host if enabled; every exception is caught
        /// and logged, so the method returns normally and the service reports itself started even
        /// when no host opened.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                // Started by the service manager, nothing has set the settings: they are read from
                // the settings file, as Main's console mode reads them.
                if (_settings == null)
                {
                    WebIntegrationSettings.UpdateWebConfigSettings();
                    _settings = WebIntegrationSettings.WebConfigSettings;
                    _patientRecordTransferSettings = _settings.PatientRecordTransfer;
                }
                // Only the code-built branch adds to this list; the configuration branch passes it
                // on empty.
                List<Uri> baseAddresses = new List<Uri>();
                string localMachineAddress;
                string fullyQualifiedAddress = "http://{0}:{1}/NoahWebIntegration";
                // Host name used in every address built here and in
                // OpenPatientRecordTransferWebHost; a configured NoahWebServiceId wins over the
                // machine name.
                BaseAddressMachine = _settings.NoahWebServiceId ?? Environment.MachineName;

                // Endpoints are built in code only when the settings are not flagged to use the
                // configuration file and list at least one endpoint; in every other case
                // NoahServiceHost is used.
                if (_settings != null && !_settings.UseConfigurationFile 
                    && _settings.ServiceEndpoints != null && _settings.ServiceEndpoints.Count > 0)
                {
                    if (log4net.l.log.IsDebugEnabled)
                        log4net.l.log.DebugFormat("Configuration contains {0} service-endpoint(s).", _settings.ServiceEndpoints.Count);

                    localMachineAddress = string.Format(fullyQualifiedAddress, BaseAddressMachine, _settings.NoahWebServicePort);
                    if (log4net.l.log.IsDebugEnabled)
                        log4net.l.log.DebugFormat("LocalMachineAddress {0}", localMachineAddress);

                    baseAddresses.Add(new Uri(localMachineAddress));

                    // The host is given the NOAHBSWeb instance itself, so every call is served by
                    // this one object.
                    serviceHost = new ServiceHost(_noahBsWeb, baseAddresses.ToArray());
                    serviceHost.CloseTimeout = _settings.CloseTimeout;
                    serviceHost.OpenTimeout = _settings.OpenTimeout;

                    // One endpoint is added per binding configuration of each endpoint entry, all
                    // at that entry's address; an entry with three binding configurations tries
                    // three endpoints, skipping any for which GetEndpointObj returns null.
                    foreach (var configEndPoint in _settings.ServiceEndpoints)
                    {
                        foreach (var configBinding in configEndPoint.BindingConfiguration)
                        {
                            // Only the binding of the returned endpoint is used; its contract
                            // description and address are replaced by the contract type and the
                            // address built below.
                            var endpoint = GetEndpointObj(configEndPoint, configEndPoint.Binding, configBinding);
                            if (endpoint != null && endpoint.Binding != null)
                            {
                                localMachineAddress = string.Format(fullyQualifiedAddress, BaseAddressMachine, configEndPoint.Address);
                                var contractType = typeof(INoahBusinessIntegrationWebInterface);
                                if (log4net.l.log.IsDebugEnabled)
                                    log4net.l.log.DebugFormat("ServiceEndpoint created for binding {0} lMa {1} Contract {2}", endpoint.Binding, localMachineAddress, contractType);
                                serviceHost.AddServiceEndpoint(contractType, endpoint.Binding, localMachineAddress);
                            }
                        }
                    }

                    ServiceMetadataBehavior smd;
                    // Reuses a metadata behavior already on the description, so the host never
                    // holds two; a new one is added below only when none was found.
                    smd = serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();

                    if (smd == null)
                        smd = new ServiceMetadataBehavior();

                    // Publishes the service description over HTTP GET at the base address.
                    smd.HttpGetEnabled = true;
                    // Set through reflection: Mono's MetadataExporter has no PolicyVersion.
                    smd.MetadataExporter.GetType().GetProperty("PolicyVersion")?.SetValue(smd.MetadataExporter, PolicyVersion.Policy15, null);

                    if (!serviceHost.Description.Behaviors.Contains(typeof(ServiceMetadataBehavior)))
                        serviceHost.Description.Behaviors.Add(smd);
                    serviceHost.AddServiceEndpoint("IMetadataExchange", MetadataExchangeBindings.CreateMexHttpBinding(), "mex");

                    log4net.l.log.DebugFormat("GetProperties: NoahWebServicePort :{0}", _settings.NoahWebServicePort);

                    // Forwarders are attached before Open so that calls arriving as soon as the
                    // host listens are already passed on.
                    _noahBsWeb.PatientDataImported += _noahBsWeb_PatientDataImported;
                    _noahBsWeb.doBesQuery += _noahBsWeb_doBesQuery;
                    _noahBsWeb.doHaltTransmitter += _noahBsWeb_doHaltTransmitter;
                    _noahBsWeb.doCancelJob += _noahBsWeb_doCancelJob;
                    _noahBsWeb.doResendJob += NoahBsWebOnDoResendJob;
                    _noahBsWeb.doStatusJob += NoahBsWebOnDoStatusJob;

                    // An exception from Open ends OnStart at the catch below, so the patient
                    // record host is then not opened either.
                    serviceHost.Open();
                }
                else
                {
                    // This branch gives NoahServiceHost no base addresses from here and opens it
                    // with the same forwarders attached.
                    noahServiceHost = new NoahServiceHost(_noahBsWeb, baseAddresses.ToArray());
                    _noahBsWeb.PatientDataImported += _noahBsWeb_PatientDataImported;
                    _noahBsWeb.doBesQuery += _noahBsWeb_doBesQuery;
                    _noahBsWeb.doHaltTransmitter += _noahBsWeb_doHaltTransmitter;
                    _noahBsWeb.doCancelJob += _noahBsWeb_doCancelJob;
                    _noahBsWeb.doResendJob += NoahBsWebOnDoResendJob;
                    _noahBsWeb.doStatusJob += NoahBsWebOnDoStatusJob;

                    noahServiceHost.Open();
                }

                // Logs only at debug level and only when noahServiceHost was created, that is, in
                // the configuration branch.
                LogServiceHostEndpoints(noahServiceHost);

                // The patient record host is opened only after the main host opened without an
                // exception.
                if (_patientRecordTransferSettings.EnablePatientRecordTransfer)
                {
                    OpenPatientRecordTransferWebHost();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.ErrorFormat("XmlAccessWeb  exception {0}", ex);
            }
        }

        /// <summary>
        /// Writes one debug line per base address of sh, naming its service instance; nothing is
        /// written unless debug logging is on and noahServiceHost is set.
        /// </summary>
        private void LogServiceHostEndpoints(ServiceHost sh)
        {
            if (log4net.l.log.IsDebugEnabled && noahServiceHost != null)
            {
                foreach (var ba in sh.BaseAddresses)
                {
                    log4net.l.log.DebugFormat("Service {0} Endpoint {1}", sh.SingletonInstance.ToString(), ba.AbsoluteUri);
                }
            }
        }

        private void OpenPatientRecordTransferWebHost()
        {
            log4net.l.log.DebugFormat("OpenPatientRecordTransferWebHost:");
            List<Uri> baseAddresses = new List<Uri>();
            string localMachineAddress;
            string fullyQualifiedAddress = "http://{0}:{1}/NoahPatientRecordTransfer";
            localMachineAddress = string.Format(fullyQualifiedAddress, BaseAddressMachine, _patientRecordTransferSettings.NoahPatientRecordTransferWebServicePort);
            log4net.l.log.InfoFormat("Patient record transfer localMachineAddress = '{0}'", localMachineAddress);

            baseAddresses.Add(new Uri(localMachineAddress));

            // The configuration-file case mirrors the main host: NoahServiceHost with no base
            // addresses, and only the timeouts and forwarders set here.
            if (_patientRecordTransferSettings.UseConfigurationFile)
            {
                List<Uri> configuredBaseAddresses = new List<Uri>();
                patientRecordTransferHost = new NoahServiceHost(_noahPatientRecordTransfer, configuredBaseAddresses.ToArray());
                patientRecordTransferHost.CloseTimeout = _patientRecordTransferSettings.CloseTimeout;
                patientRecordTransferHost.OpenTimeout = _patientRecordTransferSettings.OpenTimeout;

                _noahPatientRecordTransfer.delPatientRecordRecived += _noahPatientRecordTransfer_PatientRecordRecived;
                _noahPatientRecordTransfer.delPatientRecordTransfer += _noahPatientRecordTransfer_PatientRecordTranfered;

                patientRecordTransferHost.Open();
                LogServiceHostEndpoints(patientRecordTransferHost);
            }
            else
            {
                // Built in code, the host gets the one base address computed above, endpoints per
                // binding configuration as on the main host, then metadata, a mex endpoint and
                // fault settings.
                patientRecordTransferHost = new ServiceHost(_noahPatientRecordTransfer, baseAddresses.ToArray());
                patientRecordTransferHost.CloseTimeout = _patientRecordTransferSettings.CloseTimeout;
                patientRecordTransferHost.OpenTimeout = _patientRecordTransferSettings.OpenTimeout;

                foreach (var configEndPoint in _patientRecordTransferSettings.ServiceEndpoints)
                {
                    foreach (var configBinding in configEndPoint.BindingConfiguration)
                    {
                        // Streamed mode lets large records pass without being buffered whole;
                        // GetEndpointObj applies it only to the basic HTTP binding, while other
                        // binding types keep their default mode.
                        var endpoint = GetEndpointObj(configEndPoint, configEndPoint.Binding, configBinding, TransferMode.Streamed);
                        if (endpoint != null && endpoint.Binding != null)
                        {
                            // Address again fills the port slot, now under the
                            // NoahPatientRecordTransfer path.
                            localMachineAddress = string.Format(fullyQualifiedAddress, BaseAddressMachine, configEndPoint.Address);
                            var contractType = typeof(INoahBusinessPatientRecordTransferInteface);
                            if (log4net.l.log.IsDebugEnabled)
                                log4net.l.log.DebugFormat("ServiceEndpoint created for binding {0} lMa {1} Contract {2}", endpoint.Binding, localMachineAddress, contractType);
                            patientRecordTransferHost.AddServiceEndpoint(contractType, endpoint.Binding, localMachineAddress);
                        }
                    }
                }

                ServiceMetadataBehavior smd;
                smd = patientRecordTransferHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                if (smd == null)
                    smd = new ServiceMetadataBehavior();
                smd.HttpGetEnabled = true;
                // Set through reflection: Mono's MetadataExporter has no PolicyVersion.
                smd.MetadataExporter.GetType().GetProperty("PolicyVersion")?.SetValue(smd.MetadataExporter, PolicyVersion.Policy15, null);
                if (!patientRecordTransferHost.Description.Behaviors.Contains(typeof(ServiceMetadataBehavior)))
                    patientRecordTransferHost.Description.Behaviors.Add(smd);
                patientRecordTransferHost.AddServiceEndpoint("IMetadataExchange", MetadataExchangeBindings.CreateMexHttpBinding(), "mex");

                if (log4net.l.log.IsDebugEnabled)
                    log4net.l.log.DebugFormat("GetProperties: NoahWebServicePort :{0}", _settings.NoahWebServicePort);

                _noahPatientRecordTransfer.delPatientRecordRecived += _noahPatientRecordTransfer_PatientRecordRecived;
                _noahPatientRecordTransfer.delPatientRecordTransfer += _noahPatientRecordTransfer_PatientRecordTranfered;

                // Clients of this host receive exception details in faults, whether or not a debug
                // behavior was already present.
                var debug = patientRecordTransferHost.Description.Behaviors.Find<ServiceDebugBehavior>();
                if (debug == null)
                {
                    patientRecordTransferHost.Description.Behaviors.Add(
                        new ServiceDebugBehavior()
                        {
                            IncludeExceptionDetailInFaults = true
                        });
                }
                else
                {
                    if (!debug.IncludeExceptionDetailInFaults)
                    {
                        debug.IncludeExceptionDetailInFaults = true;
                    }
                }

                patientRecordTransferHost.Open();
                LogServiceHostEndpoints(patientRecordTransferHost);
            }
        }

        /// <summary>
        /// Maps a configured binding type to a binding filled from cfgbinding and wraps it in a
        /// ServiceEndpoint whose address uses the machine name rather than BaseAddressMachine, with
        /// Address as the port. Each supported type returns straight from its case; the listed
        /// unsupported types and any unknown value fall through to a null result.
        /// </summary>
        private ServiceEndpoint GetEndpointObj(ConfigurationSettingsEndPoint configEndPoints, BindingTypes binding, ConfigurationSettingsBinding cfgbinding, TransferMode transferMode = TransferMode.Buffered)
        {
            ServiceEndpoint retVal = null;
            string fullyQualifiedAddress = "http://{0}:{1}/";
            if (log4net.l.log.IsDebugEnabled)
            {
                log4net.l.log.DebugFormat("GetEndpointObj: Machine.MachineName :{0} configEndPoints.Address :{1}", Environment.MachineName, configEndPoints.Address);
            }

            var endpointAddr = new EndpointAddress(new Uri(string.Format(fullyQualifiedAddress, Environment.MachineName, configEndPoints.Address)));
            switch (binding)
            {
                // Only this binding receives every reader quota, MaxBufferSize and transferMode;
                // the other types set only MaxStringContentLength among the quotas and ignore
                // transferMode.
                case BindingTypes.BasicHttpBinding:
                    return new ServiceEndpoint(new ContractDescription(configEndPoints.Contract.ToString())
                        , new BasicHttpBinding
                        {
                            AllowCookies = cfgbinding.UseCookies,
                            BypassProxyOnLocal = cfgbinding.BypassProxyOnLocal,
                            CloseTimeout = cfgbinding.CloseTimeout,
                            MaxBufferPoolSize = cfgbinding.MaxBufferPoolSize,
                            MaxReceivedMessageSize = cfgbinding.MaxReceivedMessageSize,
                            MaxBufferSize = cfgbinding.MaxBufferSize,
                            SendTimeout = cfgbinding.SendTimeout,
                            ReceiveTimeout = cfgbinding.ReceiveTimeout,
                            OpenTimeout = cfgbinding.OpenTimeout,
                            TransferMode = transferMode,
                            ReaderQuotas = new XmlDictionaryReaderQuotas()
                            {
                                MaxStringContentLength = cfgbinding.MaxStringContentLenght,
                                MaxArrayLength = cfgbinding.MaxArrayLenght,
                                MaxBytesPerRead = cfgbinding.MaxBytePerRead,
                                MaxDepth = cfgbinding.MaxDepth,
                                MaxNameTableCharCount = cfgbinding.MaxtableCharCount
                            },
                            HostNameComparisonMode = cfgbinding.HostNameComparisonMode,
                            MessageEncoding = cfgbinding.MessageEncoding
                        }
                        , endpointAddr);
                case BindingTypes.BasicHttpContextBinding:
                    // Built in a lambda of its own: Mono has no BasicHttpContextBinding, and only this case may need it.
                    return new Func<ServiceEndpoint>(() => new ServiceEndpoint(new ContractDescription(configEndPoints.Contract.ToString())
                        , new BasicHttpContextBinding
                        {
                            AllowCookies = cfgbinding.UseCookies,
                            BypassProxyOnLocal = cfgbinding.BypassProxyOnLocal,
                            CloseTimeout = cfgbinding.CloseTimeout,
                            MaxBufferPoolSize = cfgbinding.MaxBufferPoolSize,
                            MaxReceivedMessageSize = cfgbinding.MaxReceivedMessageSize,
                            MaxBufferSize = cfgbinding.MaxBufferSize,
                            SendTimeout = cfgbinding.SendTimeout,
                            ReceiveTimeout = cfgbinding.ReceiveTimeout,
                            OpenTimeout = cfgbinding.OpenTimeout,
                            ReaderQuotas = new XmlDictionaryReaderQuotas()
                            {
                                MaxStringContentLength = cfgbinding.MaxStringContentLenght
                            },
                            HostNameComparisonMode = cfgbinding.HostNameComparisonMode,
                            MessageEncoding = cfgbinding.MessageEncoding
                        }
                        , endpointAddr))();
                case BindingTypes.WS2007HttpBinding:
                    return new ServiceEndpoint(new ContractDescription(configEndPoints.Contract.ToString())
                        , new WS2007HttpBinding
                        {
                            AllowCookies = cfgbinding.UseCookies,
                            BypassProxyOnLocal = cfgbinding.BypassProxyOnLocal,
                            CloseTimeout = cfgbinding.CloseTimeout,
                            MaxBufferPoolSize = cfgbinding.MaxBufferPoolSize,
                            MaxReceivedMessageSize = cfgbinding.MaxReceivedMessageSize,
                            SendTimeout = cfgbinding.SendTimeout,
                            ReceiveTimeout = cfgbinding.ReceiveTimeout,
                            OpenTimeout = cfgbinding.OpenTimeout,
                            ReaderQuotas = new XmlDictionaryReaderQuotas()
                            {
                                MaxStringContentLength = cfgbinding.MaxStringContentLenght
                            },
                            HostNameComparisonMode = cfgbinding.HostNameComparisonMode,
                            MessageEncoding = cfgbinding.MessageEncoding
                        }
                    , endpointAddr);
                // Dual HTTP gets neither AllowCookies nor MaxBufferSize from the configuration.
                case BindingTypes.WSDualHttpBinding:
                    return new ServiceEndpoint(new ContractDescription(configEndPoints.Contract.ToString())
                        , new WSDualHttpBinding
                        {
                            BypassProxyOnLocal = cfgbinding.BypassProxyOnLocal,
                            CloseTimeout = cfgbinding.CloseTimeout,
                            MaxBufferPoolSize = cfgbinding.MaxBufferPoolSize,
                            MaxReceivedMessageSize = cfgbinding.MaxReceivedMessageSize,
                            SendTimeout = cfgbinding.SendTimeout,
                            ReceiveTimeout = cfgbinding.ReceiveTimeout,
                            OpenTimeout = cfgbinding.OpenTimeout,
                            ReaderQuotas = new XmlDictionaryReaderQuotas()
                            {
                                MaxStringContentLength = cfgbinding.MaxStringContentLenght
                            },
                            HostNameComparisonMode = cfgbinding.HostNameComparisonMode,
                            MessageEncoding = cfgbinding.MessageEncoding
                        }
                        , endpointAddr);
                case BindingTypes.WSHttpBinding:
                    return new ServiceEndpoint(new ContractDescription(configEndPoints.Contract.ToString())
                        , new WSHttpBinding
                        {
                            AllowCookies = cfgbinding.UseCookies,
                            BypassProxyOnLocal = cfgbinding.BypassProxyOnLocal,
                            CloseTimeout = cfgbinding.CloseTimeout,
                            MaxBufferPoolSize = cfgbinding.MaxBufferPoolSize,
                            MaxReceivedMessageSize = cfgbinding.MaxReceivedMessageSize,
                            SendTimeout = cfgbinding.SendTimeout,
                            ReceiveTimeout = cfgbinding.ReceiveTimeout,
                            OpenTimeout = cfgbinding.OpenTimeout,
                            ReaderQuotas = new XmlDictionaryReaderQuotas()
                            {
                                MaxStringContentLength = cfgbinding.MaxStringContentLenght
                            },
                            HostNameComparisonMode = cfgbinding.HostNameComparisonMode,
                            MessageEncoding = cfgbinding.MessageEncoding
                        }
                        , endpointAddr);
                case BindingTypes.WSHttpContextBinding:
                    // Built in a lambda of its own: Mono has no WSHttpContextBinding, and only this case may need it.
                    return new Func<ServiceEndpoint>(() => new ServiceEndpoint(new ContractDescription(configEndPoints.Contract.ToString())
                        , new WSHttpContextBinding
                        {
                            AllowCookies = cfgbinding.UseCookies,
                            BypassProxyOnLocal = cfgbinding.BypassProxyOnLocal,
                            CloseTimeout = cfgbinding.CloseTimeout,
                            MaxBufferPoolSize = cfgbinding.MaxBufferPoolSize,
                            MaxReceivedMessageSize = cfgbinding.MaxReceivedMessageSize,
                            SendTimeout = cfgbinding.SendTimeout,
                            ReceiveTimeout = cfgbinding.ReceiveTimeout,
                            OpenTimeout = cfgbinding.OpenTimeout,
                            ReaderQuotas = new XmlDictionaryReaderQuotas()
                            {
                                MaxStringContentLength = cfgbinding.MaxStringContentLenght
                            },
                            HostNameComparisonMode = cfgbinding.HostNameComparisonMode,
                            MessageEncoding = cfgbinding.MessageEncoding
                        }
                        , endpointAddr))();
                // TCP takes no cookie, proxy or message encoding settings, so those configured
                // values go unused.
                case BindingTypes.netTcpBinding:
                    return new ServiceEndpoint(new ContractDescription(configEndPoints.Contract.ToString())
                        , new NetTcpBinding
                        {
                            CloseTimeout = cfgbinding.CloseTimeout,
                            MaxBufferPoolSize = cfgbinding.MaxBufferPoolSize,
                            MaxReceivedMessageSize = cfgbinding.MaxReceivedMessageSize,
                            MaxBufferSize = cfgbinding.MaxBufferSize,
                            SendTimeout = cfgbinding.SendTimeout,
                            ReceiveTimeout = cfgbinding.ReceiveTimeout,
                            OpenTimeout = cfgbinding.OpenTimeout,
                            ReaderQuotas = new XmlDictionaryReaderQuotas()
                            {
                                MaxStringContentLength = cfgbinding.MaxStringContentLenght
                            },
                            HostNameComparisonMode = cfgbinding.HostNameComparisonMode
                        }
                        , endpointAddr);
                // These types get no endpoint; the break leads to the null result below.
                case BindingTypes.msmqIntegrationBinding:
                case BindingTypes.netMsmqBinding:
                case BindingTypes.netNamedPipeBinding:
                case BindingTypes.netPeerTcpBinding:
                case BindingTypes.ws2007FederationHttpBinding:
                case BindingTypes.wsFederationHttpBinding:
                case BindingTypes.customBinding:
                case BindingTypes.CustomerType:
                    break;
                default:
                    retVal = null;
                    break;
            }
            // Reached only for types that produced no endpoint, so retVal is always null here and
            // the reason text is always appended.
            if (log4net.l.log.IsDebugEnabled)
                log4net.l.log.DebugFormat("ServiceEndpoint not created for binding {0} {1}", binding, retVal == null ? ", because unsuported Bindingtype = NULL!" : "");

            return retVal;
        }

        /// <summary>
        /// Passes imported patient data on to PatientDataImported; with no subscriber the data goes
        /// nowhere.
        /// </summary>
        private void _noahBsWeb_PatientDataImported(object obj, PatientDataReceivedArg e)
        {
            if (PatientDataImported != null)
                PatientDataImported(obj, e);
        }

        /// <summary>
        /// The short-circuit keeps a null delegate from being called, answering false instead.
        /// </summary>
        private bool _noahBsWeb_doCancelJob(string jobid)
        {
            return doCancelJob != null && doCancelJob(jobid);
        }

        private void _noahBsWeb_doHaltTransmitter(bool bHalt)
        {
            if (doHaltTransmitter != null)
                doHaltTransmitter(bHalt);
        }

        /// <summary>
        /// Returns whatever the handler returns, and null when nothing handles status requests.
        /// </summary>
        private JobStatus[] NoahBsWebOnDoStatusJob(string jobid)
        {
            if (doStatusJob != null)
                return doStatusJob(jobid);
            else
                return null;
        }

        private bool NoahBsWebOnDoResendJob(string jobid)
        {
            return doResendJob != null && doResendJob(jobid);
        }

        /// <summary>
        /// The query result goes back to the web service unchanged, or null when nothing is
        /// subscribed.
        /// </summary>
        private string _noahBsWeb_doBesQuery(string businesssystemuser, string data)
        {
            if (doBesQuery != null)
                return doBesQuery(businesssystemuser, data);
            else
                return null;
        }

        private byte[] _noahPatientRecordTransfer_PatientRecordTranfered(object obj, PatientRecordTransferArg e)
        {
            if (aPatientRecordTranfered != null)
                return aPatientRecordTranfered(obj, e);
            else
                return null;
        }

        /// <summary>
        /// The handler's number is returned to the transfer service; -1 marks that nothing was
        /// subscribed.
        /// </summary>
        private int _noahPatientRecordTransfer_PatientRecordRecived(object obj, PatientRecordTransferArg e)
        {
            if (aPatientRecordReceived != null)
                return aPatientRecordReceived(obj, e);
            else
                return -1;
        }

        /// <summary>
        /// Counterpart of Open for callers outside the service manager.
        /// </summary>
        public void Close()
        {
            OnStop();
        }

        /// <summary>
        /// Closes each host that was created; hosts never created stay null and are skipped.
        /// </summary>
        protected override void OnStop()
        {
            if (serviceHost != null)
            {
                serviceHost.Close();
            }
            // The configuration-file host and the patient record host stop with the service too.
            if (noahServiceHost != null)
                noahServiceHost.Close();
            if (patientRecordTransferHost != null)
                patientRecordTransferHost.Close();
        }

        #region Some methods

        /// <summary>
        /// Each of these methods creates a fresh NoahBSIntegServerDblayer per call and keeps no
        /// state between calls.
        /// </summary>
        public void UpdateTriggerFlag(int inboxId, bool flag)
        {
            NoahBSIntegServerDblayer dblayer = new NoahBSIntegServerDblayer();
            dblayer.UpdateTriggerFlagIFInbox(inboxId, flag);
        }

        public bool IsResolveNeeded()
        {
            NoahBSIntegServerDblayer dblayer = new NoahBSIntegServerDblayer();
            return (dblayer.IsResolveNeeded());
        }

        /// <summary>
        /// Returns the value from PutINBOXData, passing the current process user as the user
        /// argument.
        /// </summary>
        public int InsertIntoInbox(byte[] data)
        {
            NoahBSIntegServerDblayer dblayer = new NoahBSIntegServerDblayer();
            return (dblayer.PutINBOXData(
                Environment.UserName, 1, "IT", data));
        }

        /// <summary>
        /// Reads the inbox for the fixed user name INX; each output stays null when its matching
        /// array from GetINBOXData is null, and otherwise holds the same items in the same order.
        /// User ids, status, receive times and entry flags are read but not returned.
        /// </summary>
        public void GetPatientsToResolve(out List<string> dataList, out List<int> ids, out List<string> importTypes)
        {
            dataList = null;
            ids = null;
            importTypes = null;

            NoahBSIntegServerDblayer dblayer = new NoahBSIntegServerDblayer();

            string strUserName = "INX";

            string[] strUserIDs;
            int[] intStatus;
            DateTime[] dtRecvd;
            bool[] bSiEntered;
            string[] strImportType;
            int[] intIDs = null;
            string[] bufArr;
            dblayer.GetINBOXData(strUserName, out strUserIDs, out intStatus,
                out dtRecvd, out bSiEntered, out strImportType, out intIDs, out bufArr);

            if (bufArr != null)
            {
                dataList = new List<string>(bufArr.Length);
                foreach (string s in bufArr)
                {
                    dataList.Add(s);
                }
            }

            if (strImportType != null)
            {
                importTypes = new List<string>(strImportType.Length);
                foreach (string s in strImportType)
                {
                    importTypes.Add(s);
                }
            }

            if (intIDs != null)
            {
                ids = new List<int>(intIDs.Length);
                foreach (int i in intIDs)
                {
                    ids.Add(i);
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Called by ServiceBase.Dispose with disposing true; releases the designer container,
        /// which exists only when InitializeComponent has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer

        /// <summary>
        /// Sets the name under which the service control manager knows this service.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            //
            // NOAHBSIntegHost
            //
            this.ServiceName = "NOAHBSIntegHost";
        }
        #endregion

        #region Variables

        private readonly string _DefaultAddress;

        /// <summary>
        /// Set by each OnStart before any address is built.
        /// </summary>
        private string BaseAddressMachine;

        /// <summary>
        /// Null until Open supplies it or OnStart reads the settings file.
        /// </summary>
        private NOAHBSIntegServerDBCore.ConfigurationSettings _settings;

        /// <summary>
        /// Set only when endpoints are built in code, while noahServiceHost is set only in the
        /// configuration branch, so one OnStart sets at most one of the two.
        /// </summary>
        private ServiceHost serviceHost;

        private NOAHBSWeb _noahBsWeb;

        private NoahPatientRecordTransfer _noahPatientRecordTransfer;

        /// <summary>
        /// Holds either a plain ServiceHost or a NoahServiceHost, depending on the transfer
        /// settings.
        /// </summary>
        private ServiceHost patientRecordTransferHost;

        private NoahServiceHost noahServiceHost;

        /// <summary>
        /// Cleared in InternalDispose.
        /// </summary>
        private NOAHBSIntegMain _noahBSIntegMain;

        private NOAHBSIntegServerDBCore.PatientRecordTransferSettings _patientRecordTransferSettings;

        private System.ComponentModel.IContainer components;

        #endregion
    }
}
