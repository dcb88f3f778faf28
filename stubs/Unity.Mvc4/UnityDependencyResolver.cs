// Stand-in for Unity.Mvc4's UnityDependencyResolver (not served for Unity 5): hands MVC the services and
// controllers of a Unity container. Controllers and other concrete classes are built by the container;
// an interface or abstract type nobody registered answers null, so MVC falls back to its own default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Unity.Mvc4
{
    public class UnityDependencyResolver : IDependencyResolver
    {
        private readonly IUnityContainer _container;

        public UnityDependencyResolver(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            _container = container;
        }

        public object GetService(Type serviceType)
        {
            if (typeof(IController).IsAssignableFrom(serviceType) || _container.IsRegistered(serviceType))
            {
                return _container.Resolve(serviceType);
            }

            return null;
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return _container.ResolveAll(serviceType).ToArray();
        }
    }
}
