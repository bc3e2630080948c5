using System.ServiceModel;

using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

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

    public MobileServicesLocalHost()
    {
    }

    private static bool SplitURL(string url, out string addr, out string endpoint)
    {
	    addr = null;
	    endpoint = null;
	    return true;
    }

    /// <summary>
    /// helper function for dynamic addition of endpoints;
    /// No binding is provided in the parameter set as there are
    /// more than one binding for each application type; again: db hungry
    /// </summary>
    private static IBindingConfigurationElement EnumerateAllConfiguredBindings()
    {
	    return null;
    }

    public void Start()
    {
    }

    public void Stop()
    {
    }
  }
}
