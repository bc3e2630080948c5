/*
 * Lets Web API create controllers through a Windsor container. Each controller is resolved for its
 * request, and its release is registered with that request so the container frees it when the
 * request is disposed.
 */
using System;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Castle.Windsor;

namespace Privevex.Noah.Api.Web.IoC
{
    public class WindsorCompositionRoot : IHttpControllerActivator
    {
        /// <summary>
        /// The container is supplied by the caller and shared by all requests.
        /// </summary>
        private readonly IWindsorContainer container;

        public WindsorCompositionRoot(IWindsorContainer container)
        {
            this.container = container;
        }

        public IHttpController Create(HttpRequestMessage request, HttpControllerDescriptor controllerDescriptor, Type controllerType)
        {
            // Resolving by the concrete controller type means every controller must be registered
            // in the container, or Resolve throws.
            var controller = (IHttpController)container.Resolve(controllerType);

            // Without this release, the container would keep tracking components it created, and
            // their disposable dependencies would build up across requests.
            request.RegisterForDispose(new Release(() => container.Release(controller)));

            return controller;
        }

        /// <summary>
        /// Release adapts a callback to IDisposable so that RegisterForDispose can run it when the
        /// request ends.
        /// </summary>
        private class Release : IDisposable
        {
            private readonly Action release;

            public Release(Action release)
            {
                this.release = release;
            }

            public void Dispose()
            {
                release();
            }
        }
    }
}
