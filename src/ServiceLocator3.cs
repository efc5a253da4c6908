/*
 * Registers one object under each interface it implements that derives from T0, and resolves
 * services by those interface types.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using Talrono.FX;

struct ServiceLocator3<T0>
  where T0 : class
{
  /// <summary>
  /// Created on the first registration, so a copy of the struct made before then does not share it.
  /// </summary>
  ServiceContainer? services;

  /// <summary>
  /// Returns null before any registration has been made.
  /// </summary>
  public T? ResolveService<T>()
    where T : T0 =>
    (T?)services?.GetService(typeof(T));

  public void RegisterInterfaces(T0 service)
  {
    ExceptionPolyfills.ThrowIfNull(service);

    var baseInterface = typeof(T0);

    var interfacesToAdd = service.GetType().GetInterfaces()
      .Where(i => i != baseInterface && baseInterface.IsAssignableFrom(i)); // Don't add self-reflecting interfaces.

    services ??= new();

    Boolean serviceWasAdded = false;
    foreach (var iface in interfacesToAdd)
    {
      services.AddService(iface, service);
      serviceWasAdded = true;
    }

    // A service that implements no interface deriving from T0 is rejected.
    if (!serviceWasAdded)
      throw new ArgumentException(StringTable4.GetString(-661655291), nameof(service));
  }
}
