/*
 * A type-keyed service registry: AddService throws on a second registration of the same type, and
 * GetService returns null for a type never added.
 */
namespace MyPhone
{
    using System;
    using System.Collections.Generic;

    public class AppServiceProvider : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type serviceType, object service)
        {
            services.Add(serviceType, service);
        }

        public object GetService(Type serviceType)
        {
            object service;
            services.TryGetValue(serviceType, out service);
            return service;
        }
    }
}
