using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using NoahDataObjects;
using NoahServerLib;

namespace NoahServerCore.Mobile
{
  /// <summary>
  /// aka Agent for HyPNOS Mobile visible to the localhost
  /// </summary>
  public class MobileServicesLocalHost
  {
    /// <summary>
    /// Both are readonly, so the manager and service host are fixed at construction. Start and Stop
    /// act on the same pair every time.
    /// </summary>
    private readonly LocalMobileServicesManager appManager;
    private readonly ServiceHost serviceHost;

    /// <summary>
    /// The manager of the host's child domain (the relay host, the internet service), and a
    /// service host for the service that the server's configuration file names
    /// (system.serviceModel/services), with its endpoints from that file or, when it gives none,
    /// one for each base address on the configured binding. No service is named in this build's
    /// configuration: serviceHost stays null.
    /// </summary>
    public MobileServicesLocalHost()
    {
      appManager = new LocalMobileServicesManager();
      var services = ConfigurationManager.GetSection("system.serviceModel/services") as ServicesSection;
      if (services == null)
        return;
      foreach (ServiceElement service in services.Services)
      {
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(service.Name)).FirstOrDefault(t => t != null);
        if (type == null)
        {
          NoahLogger.log.WarnFormat("MobileServicesLocalHost: the configured service {0} is not found", service.Name);
          continue;
        }
        serviceHost = new ServiceHost(type);
        if (serviceHost.Description.Endpoints.Count == 0)
        {
          Type contract = type.GetInterfaces().FirstOrDefault(i => i.IsDefined(typeof(ServiceContractAttribute), false));
          IBindingConfigurationElement element = EnumerateAllConfiguredBindings();
          foreach (BaseAddressElement baseAddress in service.Host.BaseAddresses)
          {
            string addr, endpoint;
            if (contract == null || element == null || !SplitURL(baseAddress.BaseAddress, out addr, out endpoint))
              continue;
            Binding binding = CreateBinding(element);
            if (binding != null)
              serviceHost.AddServiceEndpoint(contract, binding, endpoint);
          }
        }
        break;
      }
    }

    /// <summary>
    /// Splits http://host:port/path into its address (http://host:port) and endpoint (path).
    /// </summary>
    private static bool SplitURL(string url, out string addr, out string endpoint)
    {
      Uri uri;
      if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
      {
        addr = null;
        endpoint = null;
        return false;
      }
      addr = uri.GetLeftPart(UriPartial.Authority);
      endpoint = uri.AbsolutePath.Trim('/');
      return true;
    }

    /// <summary>
    /// helper function for dynamic addition of endpoints;
    /// No binding is provided in the parameter set as there are
    /// more than one binding for each application type; again: db hungry
    /// </summary>
    private static IBindingConfigurationElement EnumerateAllConfiguredBindings()
    {
      var bindings = ConfigurationManager.GetSection("system.serviceModel/bindings") as BindingsSection;
      if (bindings == null)
        return null;
      foreach (BindingCollectionElement collection in bindings.BindingCollections)
        foreach (IBindingConfigurationElement element in collection.ConfiguredBindings)
          return element;
      return null;
    }

    /// <summary>
    /// A binding of the configured element's kind, with its configuration applied.
    /// </summary>
    private static Binding CreateBinding(IBindingConfigurationElement element)
    {
      var bindings = (BindingsSection)ConfigurationManager.GetSection("system.serviceModel/bindings");
      BindingCollectionElement collection = bindings.BindingCollections.First(c => c.ConfiguredBindings.Contains(element));
      var binding = (Binding)Activator.CreateInstance(collection.BindingType);
      element.ApplyConfiguration(binding);
      return binding;
    }

    /// <summary>
    /// Starts the mobile services that the mobile configuration (services-states) asks for: the
    /// local service host and the relay host (internet service) in its child domain.
    /// </summary>
    public void Start()
    {
      MobileCnf cnf = CoreUtil.ServerSettings.Instance.MobileCnf;
      if (cnf == null)
        return;
      if (cnf.RunLocalService)
      {
        if (serviceHost == null)
          NoahLogger.log.Warn("MobileServicesLocalHost.Start(): the configuration names no service for the local mobile services");
        else if (serviceHost.State == CommunicationState.Created)
          serviceHost.Open();
      }
      try
      {
        if (cnf.RunInternetService)
          appManager.Start();
      }
      catch (Exception ex)
      {
        NoahLogger.log.Error("MobileServicesLocalHost.Start(): the internet service did not start", ex);
      }
      NoahLogger.log.InfoFormat("MobileServicesLocalHost.Start(): local service {0}, internet service {1}", cnf.RunLocalService, cnf.RunInternetService);
    }

    public void Stop()
    {
      if (serviceHost != null && serviceHost.State == CommunicationState.Opened)
        serviceHost.Close();
      try
      {
        appManager.Stop();
      }
      catch (Exception ex)
      {
        NoahLogger.log.Error("MobileServicesLocalHost.Stop(): the internet service did not stop", ex);
      }
    }
  }
}
