/*
 * Installs the test data into the Windsor container: the business manager and one user who can
 * sign in. TestBusinessManager is registered as a singleton under both IBusinessManager and its
 * own type. The controllers and the tests therefore resolve the same instance, and the tests can
 * read what that instance recorded.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Privevex.Noah.Api.Web.Models;
using Privevex.Noah.Interface;

namespace Privevex.Noah.Api.Web.Tests
{
    /// <summary>
    /// What the deployment's data assembly installs: the business manager (here the tests' data)
    /// and the users who can sign in.
    /// </summary>
    public class TestDataInstaller : IWindsorInstaller
    {
        public const string UserName = "audiologist", Password = "s3cret!";

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<IBusinessManager, TestBusinessManager>().ImplementedBy<TestBusinessManager>().LifestyleSingleton());
            container.Register(Component.For<UserManager<ApplicationUser>>().UsingFactoryMethod(() =>
            {
                var userManager = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>());
                // Because the lifestyle is singleton, this factory runs once, so the user is
                // created a single time. Wait blocks until the creation has finished.
                userManager.CreateAsync(new ApplicationUser { UserName = UserName }, Password).Wait();
                return userManager;
            }).LifestyleSingleton());
        }
    }
}
