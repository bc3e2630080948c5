// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus): the address of a namespace. The
// stand-in's namespaces are served on this machine, so the namespace name is its host and port
// (e.g. 127.0.0.1:18091), not a name under the cloud's domain.
using System;

namespace Microsoft.ServiceBus
{
    public static class ServiceBusEnvironment
    {
        public static Uri CreateServiceUri(string scheme, string serviceNamespace, string servicePath)
        {
            return new Uri(scheme + "://" + serviceNamespace + "/" + (servicePath ?? "").TrimStart('/'));
        }
    }
}
