/*
 * Enumerates the interfaces a proxy type exposes, lazily and without repeats.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal abstract partial class RuntimeTypeProxy : TypeDelegator, ITypeMarker {
    private IEnumerable<Type> EnumerateAllInterfaces() {
        // The shared set yields each interface once: first those inherited through the base type,
        // then each declared interface followed by the interfaces it extends.
        HashSet<Type> set = new HashSet<Type>();
        Type baseType = GetProxyBaseType();
        if (baseType != null) {
            foreach (Type type in GetAllInterfaces(baseType)) {
                if (set.Add(type))
                    yield return type;
            }
        }
        foreach (Type iface in GetDeclaredInterfaces()) {
            if (set.Add(iface)) {
                yield return iface;
                foreach (Type type in GetAllInterfaces(iface)) {
                    if (set.Add(type))
                        yield return type;
                }
            }
        }
    }
}
