using Talrono.FX;
using System;
using System.ComponentModel.Design;
using System.Linq;

struct ServiceLocator<TService> where TService : class
{
    ServiceContainer? container;

    /// <summary>
    /// Gets a registered service of the specified type.
    /// </summary>
    public readonly T? GetService<T>() where T : TService
    {
        // This returns null when nothing has been registered yet, because the container is created
        // only by Register.
        return (T?)container?.GetService(typeof(T));
    }

    /// <summary>
    /// Registers a service under all of its interfaces derived from the service type.
    /// </summary>
    public void Register(TService service)
    {
        ExceptionPolyfills.ThrowIfNull(service, StringTable4.GetString(-662220055));

        Type serviceType = typeof(TService);
        // The service is registered under each interface that derives from TService, excluding
        // TService itself.
        var serviceTypes = service.GetType().GetInterfaces().Where(x => x != serviceType && serviceType.IsAssignableFrom(x));

        // The struct creates its container lazily on the first registration.
        var serviceContainer = container ??= new ServiceContainer();

        bool added = false;
        foreach (var type in serviceTypes)
        {
            serviceContainer.AddService(type, service);
            added = true;
        }

        // A service that implements no interface derived from TService is rejected with an
        // exception.
        if (!added)
            throw new ArgumentException(StringTable4.GetString(-661651504), StringTable4.GetString(-661651555));
    }
}
