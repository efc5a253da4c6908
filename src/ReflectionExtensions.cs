/*
 * Maps types from the running process onto their counterparts in an assembly-resolver context, and
 * adds helpers that let lazily built methods report parameter lists and generic-argument counts
 * from their own data. ResolveInContext goes through a per-context cache to ResolveCore.
 * ResolveCore keeps a context's own proxies, fetches built-in types by kind, and otherwise looks
 * the type up by full name in the context's copy of its assembly. Core-library checks are cached
 * by assembly name and shared by every context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class ReflectionExtensions
{
    /// <summary>
    /// Resolves the specified type to the current runtime.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="throwOnFailure">Specifies whether to throw an exception on failure.</param>
    /// <returns>The corresponding type in the current runtime.</returns>
    public static System.Type ResolveWithDefaultContext(this System.Type type, bool throwOnFailure) =>
        ResolveInContext(type, AssemblyResolverHost.GetInstance(), throwOnFailure);

    /// <summary>
    /// Resolves the specified type to the current runtime within a given execution context.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="context">Execution context.</param>
    /// <param name="throwOnFailure">Specifies whether to throw an exception on failure.</param>
    /// <returns>The corresponding type in the current runtime.</returns>
    public static System.Type ResolveInContext(this System.Type type, IAssemblyResolver2 context, bool throwOnFailure)
    {
        if (type == null)
            return null;

        if (context == null)
            throw new ArgumentNullException(StringTable4.GetString(-661687093));

        // The first result for a type in a given context is cached and reused, whatever
        // throwOnFailure later calls pass. The ConditionalWeakTable lets a context's cache be
        // collected along with the context. GetOrAdd may run the factory more than once when
        // threads race, but only one result is kept.
        return ResolveCache.GetOrCreateValue(context).GetOrAdd(
            type,
            t => ResolveCore(t, context, throwOnFailure));
    }

    static readonly ConditionalWeakTable<IAssemblyResolver2, ConcurrentDictionary<System.Type, System.Type>> ResolveCache = new ConditionalWeakTable<IAssemblyResolver2, ConcurrentDictionary<System.Type, System.Type>>();

    static System.Type ResolveCore(System.Type type, IAssemblyResolver2 context, bool throwOnFailure)
    {
        // The host is compared by reference. A proxy from this same context is already resolved,
        // while proxies from another context fall through and are mapped like any other type.
        if (type is RuntimeTypeProxy proxy && (object)proxy.GetModule().GetHost() == (object)context)
            return type;

        ArgumentKind2 tc = TypeCode(type);

        // Zero means TypeCode found no built-in kind, so only object, Type, the primitives and
        // string are fetched by kind here.
        if (tc != 0)
            return context.GetTypeByReference(tc);

        System.Reflection.Assembly assembly = type.Assembly;

        // The core library is taken directly from the context rather than resolved by assembly
        // name.
        System.Reflection.Assembly inRem = IsCoreLibrary(assembly)
            ? context.GetCoreAssembly()
            : context.ResolveAssembly(assembly.GetName(), null);

        return inRem.GetType(type.FullName, throwOnFailure, false);
    }

    private static ArgumentKind2 TypeCode(System.Type type)
    {
        if (type == typeof(object))
            return ArgumentKind2.Object;

        if (type == typeof(System.Type))
            return ArgumentKind2.SystemType;

        // object and Type are caught first because GetTypeCode reports both as Object. Enums are
        // forced to Object because GetTypeCode would otherwise give their underlying integer code,
        // so enums and other unmatched types such as Decimal return 0.
        System.TypeCode code = type.IsEnum ? System.TypeCode.Object : System.Type.GetTypeCode(type);

        switch (code)
        {
            case System.TypeCode.Boolean: return ArgumentKind2.Boolean;
            case System.TypeCode.Char: return ArgumentKind2.Char;
            case System.TypeCode.SByte: return ArgumentKind2.SByte;
            case System.TypeCode.Byte: return ArgumentKind2.Byte;
            case System.TypeCode.Int16: return ArgumentKind2.Int16;
            case System.TypeCode.UInt16: return ArgumentKind2.UInt16;
            case System.TypeCode.Int32: return ArgumentKind2.Int32;
            case System.TypeCode.UInt32: return ArgumentKind2.UInt32;
            case System.TypeCode.Int64: return ArgumentKind2.Int64;
            case System.TypeCode.UInt64: return ArgumentKind2.UInt64;
            case System.TypeCode.Single: return ArgumentKind2.Single;
            case System.TypeCode.Double: return ArgumentKind2.Double;
            case System.TypeCode.String: return ArgumentKind2.String;
            default: return 0;
        }
    }

    static readonly ConcurrentDictionary<string, bool> CoreLibraryCache = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

    static bool IsCoreLibrary(System.Reflection.Assembly assembly)
    {
        string name = assembly.FullName;

        // The check and the store are separate steps, so racing callers may each compute the
        // answer and store the same value.
        if (!CoreLibraryCache.TryGetValue(assembly.FullName, out bool result))
        {
            result = DefinesRootType(assembly);
            CoreLibraryCache[name] = result;
        }

        return result;
    }

    static bool DefinesRootType(System.Reflection.Assembly assembly)
    {
        // Looks up a named type, walks its base chain to the root, and accepts the assembly only
        // if that root is defined in it. An assembly lacking the type, or one whose chain ends in
        // another assembly, gives false.
        System.Type type = assembly.GetType(StringTable4.GetString(-662213614));

        if (type == null)
            return false;

        while (type.BaseType != null)
            type = type.BaseType;

        return type.Assembly == assembly;
    }

    /// <summary>
    /// Gets a parameter list of a method.
    /// </summary>
    /// <param name="method">The method to get a parameter list of.</param>
    /// <returns>A parameter list of the <paramref name="method"/>.</returns>
    internal static IReadOnlyList<System.Reflection.ParameterInfo> GetParameterInfos(this System.Reflection.MethodBase method)
    {
        if (method is LazyMethodInfo lazyMethod)
            return lazyMethod.GetParameterInfos();

        if (method is MethodParameterSource parameterSource)
            return parameterSource.GetParameterList();

        return method.GetParameters();
    }

    internal static int CountGenericArguments(this System.Reflection.MethodInfo method)
    {
        if (method is LazyMethodInfo lazyMethod)
        {
            // Reads the count from the metadata store through the method's token without building
            // the argument types. Other non-generic methods give 0 because GetGenericArguments
            // returns an empty array.
            return VisitorExtensions.AcceptCount(
                    lazyMethod.GetMethodToken(),
                    lazyMethod.GetContext().GetMetadataStore())
                .GetGenericParameters()
                .Count;
        }

        return method.GetGenericArguments().Length;
    }
}
