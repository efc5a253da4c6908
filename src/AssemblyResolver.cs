/*
 * Keeps a name-keyed directory of assemblies and resolves assembly names, metadata tokens and type
 * names against it. ResolveAssembly checks a cache of earlier answers, then the directory, then
 * the resolve handlers in subscription order, and registers whatever a handler returns. Type
 * lookups without an assembly go to the primary assembly, which is picked lazily from the
 * directory when none was set. Most public members call EnsureNotDisposed first, and an explicit
 * dispose releases every disposable registered assembly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

/// <summary>
/// Represents an assembly resolver.
/// </summary>
abstract class AssemblyResolver : AssemblyLoaderBase, IAssemblyLoader, IAssemblyResolver2, IDisposable
{
    #region Lifecycle

    protected AssemblyResolver()
    {
    }

    #endregion

    #region Assemblies

    public override IEnumerable<Assembly> Assemblies
    {
        get
        {
            EnsureNotDisposed();
            return m_AssemblyDirectory.Values;
        }
    }

    public Assembly AddAssembly(Assembly assembly)
    {
        if (assembly == null)
            throw new ArgumentNullException(StringTable4.airm(-661685326));
        EnsureNotDisposed();

        if (assembly is not ReflectedAssembly)
            throw new FileLoadException(StringTable4.airm(-661685169));

        var key = assembly.GetName();
        // Keys use AssemblyNameComparer, so an assembly whose name equals one already stored is
        // not added. GetOrAdd then returns the stored instance, and callers such as
        // ResolveAssemblyCore must use that return value rather than their argument.
        return m_AssemblyDirectory.GetOrAdd(key, assembly);
    }

    public override void SetPrimaryAssembly(Assembly assembly)
    {
        EnsureNotDisposed();

        if (assembly == null)
            throw new ArgumentNullException(StringTable4.airm(-661685211));

        RegisterPrimaryAssembly(assembly);
    }

    protected void RegisterPrimaryAssembly(Assembly assembly)
    {
        m_PrimaryAssembly = assembly;
        AddAssembly(assembly); // the primary assembly should be accessible through type resolver
    }

    #endregion

    #region Type Resolvers

    public override void AddResolvingHandler(ResolveEventHandler handler)
    {
        ResolveEvent += handler;
    }

    public override void RemoveResolvingHandler(ResolveEventHandler handler)
    {
        ResolveEvent -= handler;
    }

    #endregion

    #region Type Resolution

    public override Type GetTypeByReference(ArgumentKind2 typeReference)
    {
        EnsureNotDisposed();

        string typeRef = TypeNameMapper.GetKindName(typeReference);
        return GetTypeByName(typeRef);
    }

    public override Type GetTypeByName(string typeReference)
    {
        EnsureNotDisposed();

        // Keys compare ordinally, so names differing only in case are cached separately. A miss
        // asks the primary assembly with throwOnError true, so an unknown name throws and nothing
        // is cached for it.
        if (!m_TypeCache.TryGetValue(typeReference, out var type))
        {
            type = GetPrimaryAssembly().GetType(typeReference, true, false);
            m_TypeCache[typeReference] = type;
        }

        return type;
    }

    #endregion

    #region Primary Assembly

    public override Assembly GetPrimaryAssembly()
    {
        EnsureNotDisposed();

        if (m_PrimaryAssembly == null)
        {
            var assembly = FindRootAssembly();
            if (assembly is not null)
                SetPrimaryAssembly(assembly);
        }

        if (m_PrimaryAssembly == null)
            throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.ambr()));
        return m_PrimaryAssembly;
    }

    protected Assembly? FindRootAssembly()
    {
        // Picks the first assembly whose ResourceLoader.bgrr result is empty. ConcurrentDictionary
        // enumeration does not follow insertion order, so with several such assemblies the choice
        // does not follow registration order.
        foreach (var i in m_AssemblyDirectory)
        {
            var assembly = i.Value;
            if (ResourceLoader.bgrr(assembly).Length != 0)
                continue;
            return assembly;
        }
        return null;
    }

    #endregion

    #region Assembly Resolution

    public override Assembly ResolveAssembly(AssemblyName assemblyName, Assembly referringAssembly = null)
    {
        if (assemblyName == null)
            throw new ArgumentNullException(StringTable4.airm(-661685198));

        if (m_ReferenceCache.TryGetValue(assemblyName, out var assembly))
            return assembly;

        var result = ResolveAssemblyCore(assemblyName, referringAssembly);

        // The cached key is a clone, so later changes the caller makes to its AssemblyName cannot
        // alter the entry. Failures throw before this point, so unresolved names are never cached
        // and are retried on each call.
        assemblyName = (AssemblyName)assemblyName.Clone();
        return m_ReferenceCache.GetOrAdd(assemblyName, result);
    }

    private Assembly ResolveAssemblyCore(AssemblyName assemblyName, Assembly referringAssembly)
    {
        EnsureNotDisposed();

        if (m_AssemblyDirectory.TryGetValue(assemblyName, out var resolvedAssembly))
            return resolvedAssembly;

        var eventDelegate = ResolveEvent;
        if (eventDelegate is not null)
        {
            var eventArgs = new ResolveEventArgs(assemblyName.FullName, referringAssembly);

            // Every handler gets the same ResolveEventArgs, and the first non-null result stops
            // the loop. With handlers A then B, if A returns null and B returns an assembly, B's
            // result is used.
            foreach (ResolveEventHandler i in eventDelegate.GetInvocationList())
            {
                resolvedAssembly = i(this, eventArgs);
                if (resolvedAssembly is not null)
                    break;
            }
        }

        if (resolvedAssembly == null)
            throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.amdm(), assemblyName));

        // This throws FileLoadException if a handler returned something other than a
        // ReflectedAssembly. If an equal-named assembly was registered in the meantime, the
        // directory keeps that one, and the handler's duplicate is disposed when it is disposable.
        var registeredAssembly = AddAssembly(resolvedAssembly);
        if (!ReferenceEquals(registeredAssembly, resolvedAssembly))
        {
            if (resolvedAssembly is IDisposable disposable)
                disposable.Dispose();
            resolvedAssembly = registeredAssembly;
        }

        // The result must be an AssemblyWrapper whose __naf87c8b0ca8b8c8bb6e71fe7() returns this
        // resolver; an assembly tied to another resolver is rejected.
        if (resolvedAssembly is not AssemblyWrapper wrappedAssembly)
            throw new InvalidOperationException(string.Format(StringTable4.airm(-661685041), assemblyName));

        if (!ReferenceEquals(wrappedAssembly.__naf87c8b0ca8b8c8bb6e71fe7(), this))
            throw new InvalidOperationException(ErrorMessages.amde());

        return resolvedAssembly;
    }

    public override Assembly ResolveFromModuleToken(Module module, int assemblyRef)
    {
        EnsureNotDisposed();

        var assemblyRefToken = MetadataTokenConverter.bifb(assemblyRef);
        if (assemblyRefToken.blkx() != ErrorCode.AssemblyRef)
            throw new ArgumentException(StringTable4.airm(-661685008), StringTable4.airm(-661685073));

        // The module must implement IModuleMarker or the cast throws; the name it reports then
        // goes through the normal cached ResolveAssembly path.
        var assemblyName = ((IModuleMarker)module).__n2a45f43a5fac46f7063866c5(assemblyRefToken);
        return ResolveAssembly(assemblyName, null);
    }

    #endregion

    #region Type Resolution

    public override Type GetTypeFromName(string typeName, bool throwOnError, bool ignoreCase)
    {
        EnsureNotDisposed();

        return Type.GetType(typeName, ResolveAssemblyHelper, ResolveTypeHelper, throwOnError, ignoreCase);
    }

    Assembly ResolveAssemblyHelper(AssemblyName assemblyName)
    {
        return ResolveAssembly(assemblyName, null);
    }

    Type ResolveTypeHelper(Assembly assembly, string typeName, bool ignoreCase)
    {
        const bool throwOnError = false;
        // Names without an assembly part arrive with a null assembly and are looked up in
        // m_PrimaryAssembly as it stands. Unlike GetPrimaryAssembly, this does not choose a
        // primary, so before one is set the result is null.
        if (assembly is not null)
            return assembly.GetType(typeName, throwOnError, ignoreCase);
        else
            return m_PrimaryAssembly?.GetType(typeName, throwOnError, ignoreCase);
    }

    #endregion

    #region Disposal

    protected override void ReleaseAssemblies(bool explicitlyDisposing)
    {
        // Only an explicit dispose releases assemblies. Because the directory reference is
        // dropped, a second call finds null and does nothing.
        if (explicitlyDisposing && m_AssemblyDirectory != null)
        {
            foreach (var i in m_AssemblyDirectory)
                (i.Value as IDisposable)?.Dispose();

            m_AssemblyDirectory = null;
        }
    }

    #endregion

    #region Fields

    ConcurrentDictionary<string, Type> m_TypeCache = new ConcurrentDictionary<string, Type>(StringComparer.Ordinal);
    ConcurrentDictionary<AssemblyName, Assembly> m_AssemblyDirectory = new ConcurrentDictionary<AssemblyName, Assembly>(AssemblyNameComparer.GetInstance());
    ConcurrentDictionary<AssemblyName, Assembly> m_ReferenceCache = new ConcurrentDictionary<AssemblyName, Assembly>(AssemblyNameComparer.GetInstance());

    Assembly m_PrimaryAssembly;
    event ResolveEventHandler ResolveEvent;

    #endregion
}
