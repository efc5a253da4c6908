/*
 * Wraps reflection objects from one assembly and from the core library in descriptor objects, and
 * answers type lookups across those two assemblies. Each Wrap method first checks a
 * ReflectionCache that is created on first use, then builds and stores a wrapper, so a repeated
 * call with the same reflection object can get the stored wrapper back; parameters and attributes
 * skip the cache. The primitive type accessors, ResolveTypeInfo, FindType and GetPrimitiveCode all
 * go through WrapType. The core library test compares a wrapped type against the wrapped object
 * type, and the assembly descriptor is built on the first GetContext call.
 */
using Talrono.FX.Threading;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

internal sealed class AssemblyTypeContext : ProviderBase
{
    /// <summary>
    /// Rejects a null assembly at once and computes nothing else here; the descriptor and the cache
    /// are both built on first use.
    /// </summary>
    public AssemblyTypeContext(Assembly a)
    {
        if (a == null)
            throw new ArgumentNullException(StringTable4.airm(-661679568));

        m_Assembly = a;

        // A Lazy<T> built from a factory alone uses ExecutionAndPublication mode, so CreateContext
        // runs at most once even when several threads call GetContext together.
        m_Context = new Lazy<AssemblyDescriptor>(CreateContext);
    }

    public AssemblyDescriptor GetContext() => m_Context.Value;

    private readonly Assembly m_Assembly;
    private readonly Lazy<AssemblyDescriptor> m_Context;

    /// <summary>
    /// Each primitive accessor goes through WrapType, so repeated calls can be served from the
    /// cache instead of making a new MirrorType.
    /// </summary>
    public Element5 VoidType() => WrapType(typeof(void));

    public Element5 ObjectType() => WrapType(typeof(object));

    public Element5 SystemType() => WrapType(typeof(Type));

    public Element5 BooleanType() => WrapType(typeof(bool));

    public Element5 CharType() => WrapType(typeof(char));

    public Element5 SByteType() => WrapType(typeof(sbyte));

    public Element5 ByteType() => WrapType(typeof(byte));

    public Element5 Int16Type() => WrapType(typeof(short));

    public Element5 UInt16Type() => WrapType(typeof(ushort));

    public Element5 Int32Type() => WrapType(typeof(int));

    public Element5 UInt32Type() => WrapType(typeof(uint));

    public Element5 Int64Type() => WrapType(typeof(long));

    public Element5 UInt64Type() => WrapType(typeof(ulong));

    public Element5 SingleType() => WrapType(typeof(float));

    public Element5 DoubleType() => WrapType(typeof(double));

    public Element5 StringType() => WrapType(typeof(string));

    /// <summary>
    /// Tokens that IsCoreLibraryAssembly accepts; each entry is compared byte by byte with an
    /// assembly's 8-byte public key token.
    /// </summary>
    private static readonly byte[][] m_CoreLibraryPublicKeyTokens =
    {
        new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }
    };

    private bool? m_IsCoreLibrary = null;
    /// <summary>
    /// Computed on the first read and kept in the nullable field; a false result is kept just like
    /// a true one, because the test is on the nullable itself rather than on its value.
    /// </summary>
    private bool IsCoreLibrary => m_IsCoreLibrary ?? (m_IsCoreLibrary = IsCoreLibraryAssembly(m_Assembly)).Value;

    private static bool IsCoreLibraryAssembly(Assembly a)
    {
        // A null token makes akt?.Length null, and any token whose length is not 8 fails as well,
        // so neither kind of assembly is treated as the core library.
        var akt = a.GetName().GetPublicKeyToken();
        // All three tests must pass: an 8-byte token, a match in the token list, and a type of the
        // string-table name defined in the assembly itself.
        if (akt?.Length == 8 &&
            m_CoreLibraryPublicKeyTokens.Any(t => akt.SequenceEqual(t)) &&
            a.GetType(StringTable4.airm(-662213614)) != null)
        {
            return true;
        }

        return false;
    }

    private Assembly? m_CoreLibraryAssembly;
    /// <summary>
    /// The core library here is whichever assembly defines void, kept after the first read.
    /// </summary>
    private Assembly CoreLibraryAssembly => m_CoreLibraryAssembly ??= typeof(void).Assembly;

    /// <summary>
    /// A null type yields null, and so does a type from any assembly other than the wrapped one or
    /// the core library.
    /// </summary>
    public Element5? ResolveTypeInfo(Type? type)
    {
        if (type == null)
            return null;

        if (type.Assembly != m_Assembly && !IsFromCoreLibrary(type))
            return null;

        return WrapType(type);
    }

    public Element5? FindType(string? name, bool throwOnError)
    {
        if (name == null)
            return null;

        // An empty name maps to void rather than to a failed lookup.
        if (name.Length == 0)
            return VoidType();

        Type? type = null;
        // When the wrapped assembly passes the core library test, only CoreLibraryAssembly is
        // searched. Otherwise the wrapped assembly is tried first without throwing, and the core
        // library is searched only if that finds nothing.
        if (!IsCoreLibrary)
            type = m_Assembly.GetType(name);
        if (type == null)
            type = CoreLibraryAssembly.GetType(name, throwOnError);

        // If neither assembly knows the name the result is null, unless throwOnError asks for an exception.
        return WrapType(type);
    }

    /// <summary>
    /// Maps a wrapped type to a LookupResult. Null gives None. A type outside the core library
    /// gives Other, as does one whose bdme name matches none of the string-table entries below.
    /// Each matching name yields exactly one code.
    /// </summary>
    public LookupResult GetPrimitiveCode(Element5? type)
    {
        if (type == null)
            return LookupResult.None;

        if (!IsFromCoreLibrary(type))
            return LookupResult.Other;

        string? name = type.bdme;

        if (name == StringTable4.airm(-662213614))
            return LookupResult.Object;
        if (name == StringTable4.airm(-662213617))
            return LookupResult.Boolean;
        if (name == StringTable4.airm(-662020742))
            return LookupResult.Char;
        if (name == StringTable4.airm(-662020618))
            return LookupResult.SByte;
        if (name == StringTable4.airm(-662020780))
            return LookupResult.Byte;
        if (name == StringTable4.airm(-662020639))
            return LookupResult.Int16;
        if (name == StringTable4.airm(-662020643))
            return LookupResult.UInt16;
        if (name == StringTable4.airm(-662231675))
            return LookupResult.Int32;
        if (name == StringTable4.airm(-662231617))
            return LookupResult.UInt32;
        if (name == StringTable4.airm(-662231638))
            return LookupResult.Int64;
        if (name == StringTable4.airm(-662231485))
            return LookupResult.UInt64;
        if (name == StringTable4.airm(-662020663))
            return LookupResult.Single;
        if (name == StringTable4.airm(-662020827))
            return LookupResult.Double;
        if (name == StringTable4.airm(-662020856))
            return LookupResult.Decimal;
        if (name == StringTable4.airm(-662414121))
            return LookupResult.String;
        if (name == StringTable4.airm(-662414143))
            return LookupResult.Type;

        return LookupResult.Other;
    }

    /// <summary>
    /// Compares the result of __n7f6f956d4dbc99cf1c62451a on the given type with the same member on
    /// the wrapped object type. The Type overload wraps its argument first, which also puts that
    /// type in the cache.
    /// </summary>
    private bool IsFromCoreLibrary(Element5 type) =>
        type.__n7f6f956d4dbc99cf1c62451a() == ObjectType().__n7f6f956d4dbc99cf1c62451a();

    private bool IsFromCoreLibrary(Type type) => IsFromCoreLibrary(WrapType(type));

    /// <summary>
    /// Created on the first read through LazyInitializerEx, which gets m_CacheLock and this
    /// instance as the factory argument; the static lambda captures nothing and ignores its
    /// argument.
    /// </summary>
    private ReflectionCache Cache => LazyInitializerEx.EnsureInitialized(
        ref m_Cache,
        ref m_CacheLock,
        static (AssemblyTypeContext self) => new ReflectionCache(),
        this);

    private ReflectionCache? m_Cache;
    private object? m_CacheLock;

    [return: NotNullIfNotNull("module")]
    internal ModuleDescriptor? WrapModule(Module? module)
    {
        if (module is null)
            return null;

        // Module wrappers are stored in the ModuleDescriptor slot, apart from the member slots
        // used by the other Wrap methods.
        var cache = Cache;

        if (!cache.TryGetModule<ModuleDescriptor>(module, out var result))
        {
            result = new ModuleWrapper(this, module);
            cache.SetModule<ModuleDescriptor>(module, result);
        }

        return result;
    }

    [return: NotNullIfNotNull("type")]
    internal Element5? WrapType(Type? type)
    {
        if (type == null)
            return null;

        var cache = Cache;

        // Entries are keyed by the reflection object and the requested wrapper type. A miss
        // creates a MirrorType and stores it, so a later call with the same Type can reuse it.
        if (!cache.TryGetMember<Element5>(type, out var result))
        {
            result = new MirrorType(this, type);
            cache.SetMember<Element5>(type, result);
        }

        return result;
    }

    [return: NotNullIfNotNull("fieldInfo")]
    internal FieldDescriptor? WrapField(FieldInfo? fieldInfo)
    {
        if (fieldInfo == null)
            return null;

        var cache = Cache;

        if (!cache.TryGetMember<FieldDescriptor>(fieldInfo, out var result))
        {
            result = new FieldWrapper(this, fieldInfo);
            cache.SetMember<FieldDescriptor>(fieldInfo, result);
        }

        return result;
    }

    [return: NotNullIfNotNull("propertyInfo")]
    internal MirrorProperty? WrapProperty(PropertyInfo? propertyInfo)
    {
        if (propertyInfo == null)
            return null;

        var cache = Cache;

        if (!cache.TryGetMember<MirrorProperty>(propertyInfo, out var result))
        {
            result = new PropertyAccessors(this, propertyInfo);
            cache.SetMember<MirrorProperty>(propertyInfo, result);
        }

        return result;
    }

    [return: NotNullIfNotNull("eventInfo")]
    internal EventDescriptor? WrapEvent(EventInfo? eventInfo)
    {
        if (eventInfo == null)
            return null;

        var cache = Cache;

        if (!cache.TryGetMember<EventDescriptor>(eventInfo, out var result))
        {
            result = new EventMemberSource(this, eventInfo);
            cache.SetMember<EventDescriptor>(eventInfo, result);
        }

        return result;
    }

    [return: NotNullIfNotNull("methodBase")]
    internal IVisitable? WrapMethodBase(MethodBase? methodBase)
    {
        if (methodBase is null)
            return null;

        var cache = Cache;

        // Methods and constructors share the IVisitable slot, so WrapMethod and WrapConstructor
        // find the same stored wrapper that WrapMethodBase created.
        if (!cache.TryGetMember<IVisitable>(methodBase, out var result))
        {
            // Any MethodBase that is neither a MethodInfo nor a ConstructorInfo throws, and
            // nothing is stored for it.
            if (methodBase is MethodInfo a)
                result = new MethodWrapper(this, a);
            else if (methodBase is ConstructorInfo b)
                result = new ConstructorWrapper(this, b);
            else
                throw new InvalidOperationException();

            cache.SetMember<IVisitable>(methodBase, result);
        }

        return result;
    }

    [return: NotNullIfNotNull("methodInfo")]
    internal Candidate? WrapMethod(MethodInfo? methodInfo)
    {
        // The cast succeeds only if the wrapper stored for a MethodInfo is a Candidate; otherwise
        // it throws InvalidCastException.
        return (Candidate?)WrapMethodBase((MethodBase?)methodInfo);
    }

    [return: NotNullIfNotNull("constructorInfo")]
    internal ConstructorDescriptor? WrapConstructor(ConstructorInfo? constructorInfo)
    {
        return (ConstructorDescriptor?)WrapMethodBase((MethodBase?)constructorInfo);
    }

    [return: NotNullIfNotNull("memberInfo")]
    internal ExpressionNode? WrapMember(MemberInfo? memberInfo)
    {
        if (memberInfo == null)
            return null;

        var memberType = memberInfo.MemberType;
        // Dispatches on MemberTypes to the matching Wrap method. TypeInfo and NestedType both go
        // to WrapType, and any other kind, such as Custom, throws NotImplementedException.
        switch (memberType)
        {
            case MemberTypes.Field:
                return WrapField((FieldInfo)memberInfo);

            case MemberTypes.Event:
                return WrapEvent((EventInfo)memberInfo);

            case MemberTypes.Property:
                return WrapProperty((PropertyInfo)memberInfo);

            case MemberTypes.Constructor:
            case MemberTypes.Method:
                return WrapMethodBase((MethodBase)memberInfo);

            case MemberTypes.TypeInfo:
            case MemberTypes.NestedType:
                return WrapType((Type)memberInfo);

            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Builds a new list of new AttributeWrapper objects on each call, because attributes are not
    /// cached.
    /// </summary>
    internal IReadOnlyList<AttributeDescriptor> WrapAttributes(IEnumerable<CustomAttributeData> customAttributeHander) => customAttributeHander.Select(CreateAttribute).ToList();

    [return: NotNullIfNotNull("parameter")]
    internal ParameterDescriptor? WrapParameter(ParameterInfo? parameter)
    {
        if (parameter == null)
            return null;

        // Parameters bypass the cache, so each call returns a new ParameterWrapper even for the
        // same ParameterInfo.
        return new ParameterWrapper(this, parameter);
    }

    [return: NotNullIfNotNull("memberInfo")]
    public ExpressionNode? ToMember(MemberInfo? memberInfo) => WrapMember(memberInfo);

    /// <summary>
    /// Creates a context of current assembly.
    /// </summary>
    private AssemblyDescriptor CreateContext() => new AssemblyProxy(this, m_Assembly);

    /// <summary>
    /// The projection that WrapAttributes applies to each CustomAttributeData.
    /// </summary>
    private AttributeWrapper CreateAttribute(CustomAttributeData a) => new AttributeWrapper(this, a);
}
