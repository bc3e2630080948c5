using System.Web.Http.Controllers;
using System.IO;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Privevex.Noah.Api.Web.Business;
using Privevex.Noah.Api.Web.Models;

namespace Privevex.Noah.Api.Web.IoC
{
    /// <summary>
    /// The controllers, one per request, and the user manager sign-in uses (the app's own users,
    /// ApplicationUserStore). The business manager (IBusinessManager) comes from BusinessManagerInstaller.
    /// </summary>
    public class ControllersInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Classes.FromThisAssembly().BasedOn<IHttpController>().LifestyleTransient());

            container.Register(Component.For<UserManager<ApplicationUser>>()
                .UsingFactoryMethod(() => new UserManager<ApplicationUser>(new ApplicationUserStore(Path.Combine(BusinessManager.AppDataFolder, "Users.json"))))
                .Named("DefaultUserManager")
                .LifestyleSingleton()
                .IsFallback());
        }
    }
}
