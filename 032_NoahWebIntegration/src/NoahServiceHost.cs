using System;
using System.ServiceModel;

namespace NoahWebIntegration
{
    /// <summary>
    /// The service host whose endpoints come from the system.serviceModel section of the
    /// program's configuration file.
    /// </summary>
    public class NoahServiceHost : ServiceHost
    {
        public NoahServiceHost(object singletonInstance, params Uri[] baseAddresses)
            : base(singletonInstance, baseAddresses)
        {
        }
    }
}
