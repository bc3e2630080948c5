using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Privevex.Noah.Api.Web.Business;
using Privevex.Noah.Interface;

namespace Privevex.Noah.Api.Web.IoC
{
    /// <summary>
    /// The business manager: one for the application, serving the remote hosts through the relay.
    /// </summary>
    public class BusinessManagerInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<IBusinessManager>()
                .ImplementedBy<BusinessManager>()
                .LifestyleSingleton()
                .IsFallback());
        }
    }
}
