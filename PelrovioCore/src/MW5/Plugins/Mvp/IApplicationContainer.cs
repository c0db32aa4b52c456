/*
 * Describes a dependency-injection container. Registration methods map a service type to itself,
 * to an implementation type or to a ready instance, as a service or as a singleton, and return the
 * container so calls can be chained. GetInstance, GetSingleton and Resolve retrieve registered
 * types.
 */
using System;

namespace MW5.Plugins.Mvp
{
    public interface IApplicationContainer
    {
        IApplicationContainer RegisterService<TService>()
            where TService : class;

        IApplicationContainer RegisterSingleton<TService>()
            where TService : class;

        IApplicationContainer RegisterService<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService;

        IApplicationContainer RegisterSingleton<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService;

        IApplicationContainer RegisterInstance(Type type, object instance);

        IApplicationContainer RegisterInstance<TService>(object instance)
            where TService : class;

        TService GetInstance<TService>()
            where TService : class;

        object GetInstance(Type type);

        TService GetSingleton<TService>()
            where TService : class;

        TService Resolve<TService>()
            where TService : class;
    }
}
