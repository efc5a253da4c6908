/*
 * Exposes one metadata file as a System.Reflection Module, turning metadata tokens, names and
 * signature blobs into Type, MethodBase and FieldInfo objects. The public Resolve* overrides
 * convert an int token, branch on its table and hand TypeRef, TypeSpec and field rows to the
 * IMemberResolver, while TypeDef rows become cached RuntimeTypeProxy objects. The same instance
 * also serves as the type provider for the signature decoder and the custom-attribute reader, so
 * decoded blobs call back into ResolveTypeReference. Several lookups are kept in concurrent
 * dictionaries or lazily filled fields, and SetAssembly must run before members that read
 * Assembly, such as module-reference and resource resolution.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

sealed partial class AttributedModule :
    Module,
    IModuleMarker,
    IDisposable,
    ITypeSource<Type>,
    IPrimitiveProvider<Type>,
    ISignatureProvider<Type>,
    ITypeMap<Type, GenericArgumentSet>,
    IAttributeProvider<Type>
{
    public AttributedModule(
        IAssemblyReflector host,
        MetadataFileReader file,
        IMemberResolver memberResolver,
        string fullyQualifiedName)
    {
        // The host and member resolver are stored as given; later resolution of TypeRef, TypeSpec
        // and field rows, and equality checks, go through them.
        this.host = host;
        this.memberResolver = memberResolver;
        typeLoader = new GenericTypeInstantiator(host);
        this.fullyQualifiedName = fullyQualifiedName;

        // The assembly reader is built over the same file with no reader options; the pair stored
        // next keeps the file first and the reader second, matching GetModuleMetadata and
        // GetMetadataStore.
        AssemblyReader reader = AssemblyReaderFactory.Create(file, ReaderOptions.None);
        metadataContext = new BoundPair(host, file, reader);
        // The module row is read once here and reused by ScopeName, ModuleVersionId and
        // CustomAttributes.
        metadataReader = reader.GetModuleRow();
    }

    public override string FullyQualifiedName => fullyQualifiedName;

    #region Access

    internal ModuleBase2 GetTypeLoader() => typeLoader;

    internal IMemberResolver GetMemberResolver() => memberResolver;

    #endregion

    #region Identity

    public override string ToString() => ScopeName;

    public override bool Equals(object obj)
    {
        // Reference equality is tested first so a module always equals itself without reading its
        // name from metadata.
        if (obj == (object)this)
            return true;

        var other = obj as AttributedModule;
        if (other is null)
            return false;

        // Two modules are equal only when their hosts are equal and their scope names match by
        // ordinal string equality; the file path plays no part.
        if (!host.Equals(other.GetHost()))
            return false;

        return ScopeName == other.ScopeName;
    }

    /// <summary>
    /// The hash adds the metadata file's hash to the host's hash, so it does not read the scope
    /// name.
    /// </summary>
    public override int GetHashCode() =>
        GetModuleMetadata().GetHashCode() + host.GetHashCode();

    public IAssemblyReflector GetHost() => host;

    /// <summary>
    /// Asks the metadata store whether the token lies within its ranges; ValidateOwnership turns a
    /// false result into an ArgumentException.
    /// </summary>
    internal bool OwnsToken(Token2 token) =>
        SessionExtensions.CoversRange(GetMetadataStore(), token);

    internal MetadataFileReader GetModuleMetadata() => metadataContext.GetFirstValue();

    internal AssemblyReader GetMetadataStore() => metadataContext.GetSecondValue();

    public override string ScopeName
    {
        get
        {
            // The scope name is read from the module row on first use and stored; concurrent first
            // reads may each read it, and each stores the same string.
            string name = scopeName;
            if (name == null)
            {
                name = VisitorExtensions.AcceptName(metadataReader.GetName(), GetMetadataStore());
                scopeName = name;
            }

            return name;
        }
    }

    /// <summary>
    /// The module version id is read from the module row's Mvid each time and is not cached.
    /// </summary>
    public override Guid ModuleVersionId =>
        VisitorExtensions.Accept(metadataReader.GetMvid(), GetMetadataStore());

    public sealed override string Name
    {
        get
        {
            // Only Path.DirectorySeparatorChar is searched, so for "dir/lib.dll" on a platform
            // using '/' the result is "lib.dll", and a path with no separator is returned whole.
            string path = FullyQualifiedName;
            int index = path.LastIndexOf(Path.DirectorySeparatorChar);
            if (index != -1)
                return path.Substring(index + 1);
            return path;
        }
    }

    #endregion

    #region Types

    internal RuntimeTypeProxy GetRuntimeType(TypeHandle handle)
    {
        // The closure carries this module and the handle so its CreateType method can serve as the
        // GetOrAdd factory; ConcurrentDictionary may run the factory more than once under
        // contention but stores one value per handle.
        var closure = new TypeCacheClosure();
        closure.Owner = this;
        closure.Handle = handle;
        return handleTypeCache.GetOrAdd(closure.Handle, closure.CreateType);
    }

    void ValidateOwnership(Token2 token)
    {
        // The message is formatted with the current culture and includes the token's text.
        if (!OwnsToken(token))
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.TokenFromOtherModule(), token.ToString()));
    }

    internal Type ResolveTypeReference(Token2 token, GenericArgumentSet arguments)
    {
        // Unlike ResolveTypeWithArguments, this path first rejects tokens outside this module's
        // ranges.
        ValidateOwnership(token);

        // TypeDef tokens become the cached proxy for that row and ignore the generic arguments.
        if (token.GetTable() == ErrorCode.TypeDef)
            return GetRuntimeType((TypeHandle)token);

        if (token.GetTable() == ErrorCode.TypeRef)
            return GetMemberResolver().Resolve(this, (ValueKey)token);

        // A TypeSpec blob may refer to generic parameters, so the caller's type and method
        // arguments are split out and passed along; a null argument set sends null for both
        // arrays.
        if (token.GetTable() == ErrorCode.TypeSpec)
        {
            Type[] typeArguments = null;
            Type[] methodArguments = null;
            if (arguments != null)
            {
                typeArguments = arguments.GetTypeArguments();
                methodArguments = arguments.GetMethodArguments();
            }
            return GetMemberResolver().Resolve(this, (ZoneId)token, typeArguments, methodArguments);
        }

        // ExportedType and any other table reaching here are rejected.
        throw new ArgumentException(ErrorMessages.UnexpectedTypeToken());
    }

    /// <summary>
    /// Resolves a type token and closes it over the supplied type arguments; there is no ownership
    /// check here.
    /// </summary>
    internal Type ResolveTypeWithArguments(Token2 token, GenericArgumentSet arguments)
    {
        Type[] typeArguments = null;
        Type[] methodArguments = null;
        if (arguments != null)
        {
            typeArguments = arguments.GetTypeArguments();
            methodArguments = arguments.GetMethodArguments();
        }

        if (token.GetTable() == ErrorCode.TypeDef)
        {
            // An empty type-argument array counts as none, so the open TypeDef is resolved instead
            // of an instantiation.
            if (typeArguments != null && typeArguments.Length != 0)
                return memberResolver.Resolve(this, (TypeHandle)token, typeArguments);
            return memberResolver.Resolve(this, (TypeHandle)token);
        }

        if (token.GetTable() == ErrorCode.TypeRef)
        {
            Type type = memberResolver.Resolve(this, (ValueKey)token);
            // A TypeRef is first resolved to its definition and then closed with
            // Type.MakeGenericType when type arguments are present, e.g. a TypeRef to a
            // one-parameter generic with [int] yields its int instantiation.
            if (typeArguments != null && typeArguments.Length != 0)
                type = type.MakeGenericType(typeArguments);
            return type;
        }

        // A TypeSpec already encodes its own instantiation, so the arrays are passed only for its
        // generic-parameter references.
        if (token.GetTable() == ErrorCode.TypeSpec)
            return memberResolver.Resolve(this, (ZoneId)token, typeArguments, methodArguments);

        throw new ArgumentException(ErrorMessages.UnexpectedTypeToken());
    }

    #endregion

    #region Members

    internal MethodBase ResolveMethodReference(Token2 token, GenericArgumentSet arguments)
    {
        ValidateOwnership(token);

        // A bare MethodDef gets no caller arguments; ResolveMethodDef builds its own argument
        // list.
        if (token.GetTable() == ErrorCode.MethodDef)
            return ResolveMethodDef((Address)token);

        // Null method arguments are passed because a plain MemberRef carries no method
        // instantiation of its own.
        if (token.GetTable() == ErrorCode.MemberRef)
            return ResolveMemberRef((TenBlockAddress)token, arguments, null);

        if (token.GetTable() == ErrorCode.MethodSpec)
            return ResolveMethodSpec((MethodSpecToken)token, arguments);

        throw new ArgumentException(ErrorMessages.UnexpectedMethodToken());
    }

    MethodInfo ResolveMethodSpec(MethodSpecToken methodSpec, GenericArgumentSet arguments)
    {
        // The MethodSpec row names the generic method and an instantiation blob holding the
        // method's type arguments.
        MethodSpecRow row = VisitorExtensions.Accept(methodSpec, GetMetadataStore());
        Token2 method = row.GetMethod();
        byte[] signature = VisitorExtensions.Accept(row.GetInstantiation(), GetMetadataStore());

        int offset = 0;
        // The blob is a header, a compressed argument count, then that many encoded types; with
        // count 2 the loop decodes two types in order, each continuing from the offset left by the
        // previous read.
        SignatureDecoder.ReadSignatureHeader(signature, ref offset);
        int count = SignatureDecoder.ReadCompressedInt(signature, ref offset);

        var methodArguments = new Type[count];
        for (int i = 0; i < count; i++)
            methodArguments[i] = SignatureDecoder.ReadType(signature, ref offset, this, arguments);

        switch (method.GetTable())
        {
            case ErrorCode.MethodDef:
                // The decoded types go in as method arguments only, with no declaring type or type
                // arguments.
                return ResolveMethodDefFull((Address)method, null, null, new GenericArgumentSet(null, methodArguments));
            case ErrorCode.MemberRef:
                // For a MemberRef the decoded types are handed on for the method lookup, and the
                // result is cast to MethodInfo, so a non-method result throws
                // InvalidCastException.
                return (MethodInfo)ResolveMemberRef((TenBlockAddress)method, arguments, methodArguments);
            default:
                throw new InvalidOperationException();
        }
    }

    MethodBase ResolveMethodDef(Address method)
    {
        // Each entry of the range the store reports for this method is resolved through the member
        // resolver; an empty range leaves the argument set null rather than empty.
        List<Type> typeList = ResolveTypeList(method);
        GenericArgumentSet arguments = null;
        if (typeList.Count > 0)
            arguments = new GenericArgumentSet(null, typeList.ToArray());
        return LazyMethodInfo.CreateMethod(this, method, null, null, arguments);
    }

    internal MethodInfo ResolveMethodDefFull(Address method, TypeHandle? declaringHandle, Type declaringType, GenericArgumentSet arguments) =>
        (MethodInfo)ResolveMethodInstantiation(method, declaringHandle, declaringType, arguments);

    internal MethodBase ResolveMethodInstantiation(Address method, TypeHandle? declaringHandle, Type declaringType, GenericArgumentSet arguments)
    {
        if (arguments != null)
        {
            // An argument set whose type and method arrays are both null or empty is replaced with
            // null, so CreateMethod receives the same value as when no arguments were given.
            if (arguments.GetTypeArguments() == null || arguments.GetTypeArguments().Length == 0)
            {
                if (arguments.GetMethodArguments() == null || arguments.GetMethodArguments().Length == 0)
                    arguments = null;
            }
        }

        return LazyMethodInfo.CreateMethod(this, method, declaringHandle, declaringType, arguments);
    }

    internal MethodBase ResolveMemberRef(TenBlockAddress memberRef, GenericArgumentSet arguments, Type[] methodArguments)
    {
        // Reads the MemberRef row for its name, parent token and signature blob before resolving
        // anything.
        AssemblyReader store = GetMetadataStore();
        MemberRefRow row = VisitorExtensions.Accept(memberRef, store);
        string name = VisitorExtensions.AcceptName(row.GetName(), store);
        Token2 parent = row.GetParent();
        byte[] signature = VisitorExtensions.Accept(row.GetSignature(), store);

        int offset = 0;
        // Only the calling-convention header is read here; a vararg MemberRef is rejected before
        // the parent type is resolved.
        if (SignatureDecoder.ReadSignatureHeader(signature, ref offset) == CallConvFlags.VarArg)
            throw new NotSupportedException(ErrorMessages.VarArgNotSupported());

        // The parent goes through ResolveTypeReference, so a parent from another module's range
        // throws, and a TypeSpec parent is instantiated with the caller's arguments.
        Type declaringType = ResolveTypeReference(parent, arguments);

        CallSignature callSignature;
        // For array parents the signature is decoded with the caller's arguments as they are.
        if (declaringType.IsArray)
        {
            callSignature = SignatureDecoder.ReadMethodSignature(signature, this, arguments);
        }
        else
        {
            // For other parents the decoding context is built from the resolved declaring type and
            // this MemberRef.
            GenericArgumentSet context = new GenericParameterContext(this, declaringType, memberRef);
            callSignature = SignatureDecoder.ReadMethodSignature(signature, this, context);
        }

        // The lookup pairs the declaring type's own generic arguments with any method arguments
        // from a MethodSpec; a null from FindMethod becomes MissingMethodException with the
        // declaring type's name and the member name.
        var lookupArguments = new GenericArgumentSet(declaringType.GetGenericArguments(), methodArguments);
        MethodBase method = MethodResolver.FindMethod(name, declaringType, callSignature, lookupArguments);
        if (method == null)
            throw new MissingMethodException(declaringType.Name, name);
        return method;
    }

    /// <summary>
    /// Reports whether a type contains no GenericParameterType anywhere; the caching helpers cache
    /// only types for which this is true and build the others anew on each call.
    /// </summary>
    static bool IsFullyResolvable(Type type)
    {
        if (type is null)
            return false;

        if (type is GenericParameterType)
            return false;

        // TypeBase2 wrappers are judged by their element type, so a pointer or array over a
        // generic parameter counts as not resolvable.
        if (type is TypeBase2 typeBase)
            return IsFullyResolvable(typeBase.GetElementType());

        if (type.IsGenericType)
        {
            Type[] arguments;
            try
            {
                arguments = type.GetGenericArguments();
            }
            catch
            {
                // If the generic arguments cannot be read, the type is treated as resolvable.
                return true;
            }

            // One unresolvable argument at any depth is enough: List<T> with T a generic parameter
            // returns false, List<int> returns true.
            foreach (Type argument in arguments)
            {
                if (!IsFullyResolvable(argument))
                    return false;
            }
        }

        return true;
    }

    internal FieldInfo ResolveFieldRef(TenBlockAddress memberRef, GenericArgumentSet arguments)
    {
        MemberRefRow row = VisitorExtensions.Accept(memberRef, GetMetadataStore());
        Token2 parent = row.GetParent();
        // The parent is resolved with the caller's arguments, so a field on a generic TypeSpec is
        // looked up on the instantiated type.
        Type declaringType = ResolveTypeReference(parent, arguments);
        string name = VisitorExtensions.AcceptName(row.GetName(), GetMetadataStore());
        // Type.GetField returns null when no field matches, so this method can return null rather
        // than throw.
        return declaringType.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
    }

    internal FieldInfo ResolveFieldToken(Token2 token, GenericArgumentSet arguments)
    {
        // Field tokens go straight to the member resolver with all four extra arguments null.
        if (token.GetTable() == ErrorCode.Field)
            return GetMemberResolver().Resolve(this, (Cursor)token, null, null, null, null);

        if (token.GetTable() == ErrorCode.MemberRef)
            return ResolveFieldRef((TenBlockAddress)token, arguments);

        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ErrorMessages.TokenFromOtherModule(), token.ToString()));
    }

    #endregion

    #region Value Read Interface

    /// <summary>
    /// The int token is converted to a user-string handle and the text is read from the metadata
    /// store.
    /// </summary>
    public override string ResolveString(int metadataToken) =>
        GetMetadataStore().Read(MetadataTokenConverter.ToUserString(metadataToken));

    #endregion

    #region Misc Interface

    /// <summary>
    /// Attributes are read for the module token over the range held by the module row.
    /// </summary>
    public override IEnumerable<CustomAttributeData> CustomAttributes =>
        ReadCustomAttributes((Token2)Token2.ModuleToken, metadataReader.GetCustomAttributeRange());

    /// <summary>
    /// Each call enumerates the attributes again into a new list.
    /// </summary>
    public override IList<CustomAttributeData> GetCustomAttributesData() => CustomAttributes.ToList();

    #endregion

    #region Exported Types and Module References

    internal Type ResolveExportedType(ExportedTypeInfo exportedType)
    {
        // The implementation token's table decides where the exported type actually lives.
        Token2 implementation = exportedType.GetImplementation();
        string name = exportedType.GetTypeName();

        switch (implementation.GetTable())
        {
            case ErrorCode.Module:
                // Implementation is this module, so the type is looked up here by its full name.
                return GetType(exportedType.FullName);

            case ErrorCode.TypeRef:
                // A TypeRef implementation means the exported type is nested: the enclosing type
                // is resolved, then the nested type is found by its simple name.
                return GetMemberResolver().Resolve(this, (ValueKey)implementation).GetNestedType(name, BindingFlags.Public | BindingFlags.NonPublic);

            case ErrorCode.AssemblyRef:
                // The host loads the referenced assembly, which must be an AssemblyWrapper
                // (otherwise the cast throws) whose host is this very host instance, compared by
                // reference.
                Assembly assembly = host.ResolveFromModuleToken(this, VisitorExtensions.Resolve(implementation));
                if (assembly == null)
                    throw new InvalidOperationException(StringTable4.Get(-661715920));
                if (!ReferenceEquals(((AssemblyWrapper)assembly).GetHost(), host))
                    throw new InvalidOperationException(ErrorMessages.AssemblyFromOtherHost());
                return assembly.GetType(exportedType.FullName, true);

            case ErrorCode.ModuleRef:
                // A ModuleRef implementation looks the type up in the sibling module of the same
                // assembly.
                return ResolveModuleRef((TwentySixBlockAddress)implementation).GetType(exportedType.FullName);

            default:
                throw new InvalidOperationException(ErrorMessages.UnexpectedImplementation());
        }
    }

    internal Module ResolveModuleRef(TwentySixBlockAddress moduleRef)
    {
        // Module references are named within the owning assembly, so SetAssembly must have been
        // called first.
        if (Assembly == null)
            throw new InvalidOperationException(ErrorMessages.AssemblyNotSet());

        ModuleRefRow row = VisitorExtensions.Accept(moduleRef, GetMetadataStore());
        string name = VisitorExtensions.AcceptName(row.GetName(), GetMetadataStore());
        // The module name is read from the ModuleRef row and looked up on the assembly; a missing
        // module throws InvalidOperationException with that name in the message.
        return Assembly.GetModule(name) ?? throw new InvalidOperationException(StringTable4.Get(-661715737) + name + StringTable4.Get(-662460989));
    }

    #endregion

    #region Type Lookup

    /// <summary>
    /// Looks up a top-level type by name in this module without throwing, yielding a nil handle
    /// when absent.
    /// </summary>
    TypeHandle FindTypeHandle(string name) => FindTypeHandle((Type)null, name, false);

    internal TypeHandle FindTypeHandle(Type scope, string name, bool throwOnError)
    {
        TypeHandle scopeHandle = default;
        if (scope != null)
        {
            // A scope type from another module is rejected; otherwise its metadata token is
            // converted to a handle.
            if (scope.Module != this)
                throw new InvalidOperationException(ErrorMessages.TypeFromOtherModule());
            scopeHandle = MetadataTokenConverter.ToTypeHandle(scope.MetadataToken);
        }

        return FindTypeHandle(scopeHandle, name, throwOnError);
    }

    internal TypeHandle FindTypeHandle(TypeHandle scope, string name, bool throwOnError)
    {
        // The name is normalized and split into a namespace part and a simple-name part, both
        // encoded as UTF-8 so they can be compared with the metadata string heap without decoding
        // it.
        name = TextUtil.NormalizeTypeName(name);

        ReflectionExtensions4.SplitLastDot(name, out string typeNamespace, out string typeName);
        byte[] namespaceBytes = Encoding.UTF8.GetBytes(typeNamespace);
        byte[] nameBytes = Encoding.UTF8.GetBytes(typeName);

        // Results are cached by normalized name with ordinal keys, misses included as nil handles;
        // only a lookup that reaches the scan can throw, so a name already cached as nil is
        // returned without the throwOnError check.
        if (!typeHandlesByName.TryGetValue(name, out TypeHandle handle))
        {
            handle = FindTypeHandle(namespaceBytes, nameBytes, out Exception error);
            // The scan's own TypeLoadException is thrown when present; the fallback builds one
            // with the same text.
            if (handle.IsNil() & throwOnError)
                throw error ?? new TypeLoadException(StringTable4.Get(-661715839) + name + StringTable4.Get(-661715795) + FullyQualifiedName + StringTable4.Get(-662460989));
            typeHandlesByName[name] = handle;
        }

        return handle;
    }

    TypeHandle FindTypeHandle(ReadOnlySpan<byte> typeNamespace, ReadOnlySpan<byte> typeName, out Exception error)
    {
        AssemblyReader store = GetMetadataStore();

        // Linear scan over every TypeDef row; nested types are skipped so only top-level types
        // match, and the first row whose name and namespace bytes both match wins.
        using (CountedRange.CountedRangeEnumerator enumerator = store.GetTypeDefinitions().CreateEnumerator())
        {
            while (enumerator.MoveNext())
            {
                TypeHandle handle = enumerator.Current;
                Lookup3 row = VisitorExtensions.Accept(handle, store);
                if (!row.IsNested() &&
                    SessionExtensions.MatchesBytes(row.GetName(), typeName, store) &&
                    SessionExtensions.MatchesBytes(row.GetNamespace(), typeNamespace, store))
                {
                    error = null;
                    return handle;
                }
            }
        }

        // On failure the bytes are turned back into text only for the error message; the namespace
        // and name are joined only when the namespace is non-empty.
        string namespaceText = Encoding.UTF8.GetString(typeNamespace.ToArray());
        string nameText = Encoding.UTF8.GetString(typeName.ToArray());
        string fullName = typeNamespace.Length > 0 ? namespaceText + StringTable4.Get(-662455331) + nameText : nameText;
        error = new TypeLoadException(StringTable4.Get(-661715839) + fullName + StringTable4.Get(-661715795) + FullyQualifiedName + StringTable4.Get(-662460989));
        // A default handle is the nil result callers test with IsNil.
        return default;
    }

    List<Type> ResolveTypeList(Address method)
    {
        // The store reports a range for the method; each entry in it is resolved through the
        // member resolver in order, and the list is sized to the range count up front.
        OperandReader reader = VisitorExtensions.AcceptCount(method, GetMetadataStore());
        IndexRange2 range = reader.GetFetchResult();

        var types = new List<Type>(range.Count);
        using (IndexRange2.IndexRangeEnumerator enumerator = range.CreateEnumerator())
        {
            while (enumerator.MoveNext())
                types.Add(GetMemberResolver().Resolve(this, enumerator.Current));
        }
        return types;
    }

    #endregion

    #region Member Comparison

    static bool SignaturesMatch(MethodBase x, MethodBase y)
    {
        // A static and an instance method never match.
        if (x.IsStatic != y.IsStatic)
            return false;

        var parameters = x.GetParameters();
        var inner_parameters = y.GetParameters();

        if (parameters.Length != inner_parameters.Length)
            return false;

        if (x.IsGenericMethodDefinition)
        {
            // Match the generic parameters by adjusting the candidate method: the simple swap will do the trick in our case.

            var arguments = x.GetGenericArguments();
            var inner_arguments = y.GetGenericArguments();

            if (arguments.Length != inner_arguments.Length)
                return false;

            // The candidate's generic method definition is instantiated with the other method's
            // generic arguments, so Foo<T>(T) against Foo<U>(U) becomes Foo<U>(U) and its
            // parameters compare equal.
            x = (x as MethodInfo).MakeGenericMethod(inner_arguments);
            parameters = x.GetParameters();
        }

        // Parameter types are compared position by position with Type.Equals.
        for (int i = 0; i != parameters.Length; ++i)
        {
            var param = parameters[i].ParameterType;
            var inner_param = inner_parameters[i].ParameterType;
            if (!param.Equals(inner_param))
                return false;
        }

        var xmi = x as MethodInfo;
        var ymi = y as MethodInfo;

        // A method and a constructor never match.
        if (xmi is not null && ymi is null || xmi is null && ymi is not null)
            return false;

        if (xmi is not null /* ymi is not null as well */ && !xmi.ReturnType.Equals(ymi.ReturnType))
            return false;

        return true;
    }

    internal static bool IsOverrideOf(MethodInfo baseMethod, MethodInfo derivedMethod)
    {
        // A method without the Virtual flag is never overridden.
        if ((baseMethod.Attributes & MethodAttributes.Virtual) == 0)
            return false;

        // The base must be a LazyMethodInfo, otherwise the cast throws; its recorded overrides set
        // is checked before any signature comparison.
        HashSet<MethodInfo> overrides = ((LazyMethodInfo)baseMethod).GetOverrides();
        if (overrides != null && overrides.Contains(derivedMethod))
            return true;

        // From here on the signatures must match exactly, as judged by SignaturesMatch.
        if (!SignaturesMatch(baseMethod, derivedMethod))
            return false;

        if (string.Equals(baseMethod.Name, derivedMethod.Name, StringComparison.Ordinal))
        {
            // For same-named methods the base's declaring type must be a RuntimeTypeProxy, or an
            // ArgumentException is thrown.
            var declaringType = baseMethod.DeclaringType as RuntimeTypeProxy;
            if (declaringType is null)
                throw new ArgumentException(StringTable4.Get(-661715785), StringTable4.Get(-661715618));

            // A match is accepted when the derived method's declaring type is among the direct
            // interfaces of the base's declaring type, or the base's declaring type is among the
            // interfaces of the derived's.
            if (declaringType.GetDirectInterfaces().Contains(derivedMethod.DeclaringType))
                return true;

            if (derivedMethod.DeclaringType!.GetInterfaces().Contains(baseMethod.DeclaringType!))
                return true;
        }

        // Otherwise the answer depends on FindOverride returning a method.
        if (FindOverride(baseMethod, derivedMethod) == null)
            return false;

        return true;
    }

    /// <summary>
    /// An enum's only instance field holds its value, so the first public instance field's type is
    /// the underlying type; a type with no such field throws IndexOutOfRangeException.
    /// </summary>
    internal static Type GetEnumValueType(Type enumType) =>
        enumType.GetFields(BindingFlags.Instance | BindingFlags.Public)[0].FieldType;

    #endregion

    #region Metadata Access

    public AssemblyName GetAssemblyName(IMetadataHandle handle) =>
        ReflectionExtensions4.GetAssemblyName(handle, GetMetadataStore());

    public int GetCount(ErrorCode3 code) =>
        BmxExtensions.GetCount(GetMetadataStore(), code);

    public override int MDStreamVersion
    {
        get
        {
            StreamVersion version = GetMetadataStore().GetStreamVersion();
            // Major goes in the high 16 bits and Minor in the low 16, so version 2.0 gives
            // 0x20000, that is 131072.
            return version.Major << 16 | version.Minor;
        }
    }

    #endregion

    #region Type Enumeration

    /// <summary>
    /// Enumerates all types declared in this module.
    /// </summary>
    public IEnumerable<Type> GetDefinedTypes() =>
        GetTypeHandles().Skip(1 /* <Module> */).Select(ResolveTypeHandle);

    IEnumerable<TypeHandle> GetTypeHandles() => GetMetadataStore().GetTypeDefinitions();

    #endregion

    #region Core Redirections

    internal void SetAssembly(Assembly assembly) => this.assembly = assembly;

    public override Assembly Assembly => assembly;

    public override Type GetType(string className, bool throwOnError, bool ignoreCase)
    {
        // Case-insensitive lookup is not supported and throws.
        if (ignoreCase)
            throw new NotSupportedException(ErrorMessages.TypeLoadingNotSupported());

        // Type.GetType parses the name and calls LoadAssembly for any assembly qualifier and
        // ResolveTypeInAssembly for each type name.
        return Type.GetType(className, LoadAssembly, ResolveTypeInAssembly, throwOnError);
    }

    public override Type[] GetTypes() => GetDefinedTypes().ToArray();

    /// <summary>
    /// Each defined type is passed to the filter with the criteria, in definition order, and the
    /// matches are returned as an array.
    /// </summary>
    public override Type[] FindTypes(TypeFilter filter, object filterCriteria)
    {
        var result = new List<Type>();

        foreach (var type in GetDefinedTypes())
        {
            if (filter(type, filterCriteria))
                result.Add(type);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Module-level fields and methods belong to the global type in TypeDef row 1, so these members
    /// forward to that type's proxy.
    /// </summary>
    public override FieldInfo GetField(string name, BindingFlags bindingAttr) =>
        GetRuntimeTypeRoot().GetField(name, bindingAttr);

    public override FieldInfo[] GetFields(BindingFlags bindingFlags) =>
        GetRuntimeTypeRoot().GetFields(bindingFlags);

    public override MethodInfo[] GetMethods(BindingFlags bindingFlags) =>
        GetRuntimeTypeRoot().GetMethods(bindingFlags);

    protected override MethodInfo GetMethodImpl(
        string name,
        BindingFlags bindingAttr,
        Binder binder,
        CallingConventions callConvention,
        Type[] types,
        ParameterModifier[] modifiers) => GetRuntimeTypeRoot().FindMethod(
        name,
        bindingAttr,
        binder,
        callConvention,
        types,
        modifiers);

    /// <summary>
    /// Token 0x02000001 is the TypeDef table (0x02), row 1, the global type defined by the metadata
    /// standard.
    /// </summary>
    RuntimeTypeProxy GetRuntimeTypeRoot() =>
        GetRuntimeType(MetadataTokenConverter.ToTypeHandle(0x02000001));

    #endregion

    #region Metadata Redirections

    public override int MetadataToken => 1;

    public override bool IsResource() => false;

    public override Type ResolveType(int metadataToken, Type[] genericTypeArguments, Type[] genericMethodArguments)
    {
        Token2 token = MetadataTokenConverter.ToToken(metadataToken);
        // A null type or method argument array is wrapped in a GenericArgumentSet unchanged.
        Type type = ResolveTypeReference(token, new GenericArgumentSet(genericTypeArguments, genericMethodArguments));
        TypeUnwrapper.UnwrapType(type);
        return type;
    }

    public override FieldInfo ResolveField(int metadataToken, Type[] genericTypeArguments, Type[] genericMethodArguments)
    {
        Token2 token = MetadataTokenConverter.ToToken(metadataToken);
        return ResolveFieldToken(token, new GenericArgumentSet(genericTypeArguments, genericMethodArguments));
    }

    public override MethodBase ResolveMethod(int metadataToken, Type[] genericTypeArguments, Type[] genericMethodArguments)
    {
        Token2 token = MetadataTokenConverter.ToToken(metadataToken);
        return ResolveMethodReference(token, new GenericArgumentSet(genericTypeArguments, genericMethodArguments));
    }

    public override MemberInfo ResolveMember(int metadataToken, Type[] genericTypeArguments, Type[] genericMethodArguments)
    {
        Token2 token = MetadataTokenConverter.ToToken(metadataToken);

        // Branches on the token's table so each kind goes to its matching resolver.
        switch (token.GetTable())
        {
            case ErrorCode.TypeRef:
            case ErrorCode.TypeDef:
            case ErrorCode.TypeSpec:
            case ErrorCode.ExportedType:
                return ResolveType(metadataToken, genericTypeArguments, genericMethodArguments);

            case ErrorCode.Field:
                return ResolveField(metadataToken, genericTypeArguments, genericMethodArguments);

            case ErrorCode.MethodDef:
            case ErrorCode.MethodSpec:
                return ResolveMethod(metadataToken, genericTypeArguments, genericMethodArguments);

            case ErrorCode.MemberRef:
                var memberRef = (TenBlockAddress)token;
                // A MemberRef can name a field or a method, so the signature header decides: the
                // field calling convention sends it to ResolveFieldRef, anything else to method
                // resolution.
                byte[] signature = VisitorExtensions.Accept(VisitorExtensions.Accept(memberRef, GetMetadataStore()).GetSignature(), GetMetadataStore());
                int offset = 0;
                CallConvFlags kind = SignatureDecoder.ReadSignatureHeader(signature, ref offset);
                var arguments = new GenericArgumentSet(genericTypeArguments, genericMethodArguments);
                if (kind == CallConvFlags.Field)
                    return ResolveFieldRef(memberRef, arguments);
                return ResolveMemberRef(memberRef, arguments, null);

            default:
                // Other tables throw NotSupportedException with the token formatted into the
                // message.
                throw new NotSupportedException(StringTable4.Get(-661715605) + metadataToken.ToString(StringTable4.Get(-662167479)));
        }
    }

    #endregion

    #region Type Codes

    internal bool IsSameAssembly() =>
        ((AssemblyLoaderBase)GetHost()).GetPrimaryAssembly().Equals(Assembly);

    internal TypeCode GetTypeCodeOf(Type type)
    {
        // Enums report the type code of their underlying type.
        if (type.IsEnum)
        {
            type = GetEnumValueType(type);
            return Type.GetTypeCode(type);
        }

        // Outside the primary assembly every type maps to TypeCode.Object.
        if (!IsSameAssembly())
            return TypeCode.Object;

        TypeHandle handle = MetadataTokenConverter.ToTypeHandle(type.MetadataToken);

        // The table is built on first use; concurrent first calls may each build it, and the last
        // one is kept.
        if (typeCodeHandles == null)
            typeCodeHandles = BuildTypeCodeTable();

        // The index of the matching handle is the TypeCode value returned, so a handle found in
        // slot 9 yields (TypeCode)9; no match gives Object.
        for (int i = 0; i < typeCodeHandles.Length; i++)
        {
            if (handle == typeCodeHandles[i])
                return (TypeCode)i;
        }

        return TypeCode.Object;
    }

    TypeHandle[] BuildTypeCodeTable()
    {
        // Nineteen slots cover TypeCode values 0 through 18; slots 0 and 17 are never assigned and
        // stay nil, and any name not found also leaves a nil handle because lookups here do not
        // throw.
        var handles = new TypeHandle[19];

        handles[1] = FindTypeHandle(StringTable4.Get(-662213614));
        handles[2] = FindTypeHandle(StringTable4.Get(-661715711));
        handles[3] = FindTypeHandle(StringTable4.Get(-662213617));
        handles[4] = FindTypeHandle(StringTable4.Get(-662020742));
        handles[5] = FindTypeHandle(StringTable4.Get(-662020618));
        handles[6] = FindTypeHandle(StringTable4.Get(-662020780));
        handles[7] = FindTypeHandle(StringTable4.Get(-662020639));
        handles[8] = FindTypeHandle(StringTable4.Get(-662020643));
        handles[9] = FindTypeHandle(StringTable4.Get(-662231675));
        handles[10] = FindTypeHandle(StringTable4.Get(-662231617));
        handles[11] = FindTypeHandle(StringTable4.Get(-662231638));
        handles[12] = FindTypeHandle(StringTable4.Get(-662231485));
        handles[13] = FindTypeHandle(StringTable4.Get(-662020663));
        handles[14] = FindTypeHandle(StringTable4.Get(-662020827));
        handles[15] = FindTypeHandle(StringTable4.Get(-662020856));
        handles[16] = FindTypeHandle(StringTable4.Get(-662020845));
        handles[18] = FindTypeHandle(StringTable4.Get(-662414121));

        return handles;
    }

    #endregion

    #region Disposable

    internal bool IsDisposed() => disposed;

    void SetDisposed(bool value) => disposed = value;

    /// <summary>
    /// Throws ObjectDisposedException once Dispose has run.
    /// </summary>
    internal void ThrowIfDisposed()
    {
        if (IsDisposed())
            throw new ObjectDisposedException(StringTable4.Get(-661715691));
    }

    public void Dispose()
    {
        // The flag is set before the metadata file is released; PeekFirstValue may return null, in
        // which case nothing is disposed.
        SetDisposed(true);
        metadataContext.PeekFirstValue()?.Dispose();
    }

    #endregion

    #region Resources

    internal ResourceLocation ResolveTypeForward(string name)
    {
        AssemblyReader store = GetMetadataStore();

        // Scans manifest resources in order for the first whose name matches; a name with no entry
        // yields a default ResourceLocation.
        using (ElementRange2.ElementRangeEnumerator enumerator = store.GetManifestResources().CreateEnumerator())
        {
            while (enumerator.MoveNext())
            {
                ManifestResourceRow resource = store.Read(enumerator.Current);
                StringHeap strings = store.GetStrings();
                if (!strings.EqualsString(resource.GetName(), name, false))
                    continue;

                // A nil implementation means the resource is embedded in this file, inside the
                // block that the first entry of the CLI header points to.
                if (resource.GetImplementation().IsNil())
                {
                    MetadataFileReader file = GetModuleMetadata();
                    IntPair2 resourceDirectory = file.GetMetadataReader().GetCorHeader().First();
                    ByteSegment2 block = file.GetBlockAt(resourceDirectory.GetFirst());
                    // Checked arithmetic turns an offset past the block into an OverflowException
                    // instead of a bad slice.
                    ByteSegment2 data = checked(block.Slice((int)resource.GetOffset(), block.Length - (int)resource.GetOffset()));
                    var reader = new BlobReader(data);
                    // Each embedded resource starts with a 4-byte length; with offset 16 and
                    // length 100, 104 bytes must remain from offset 16, and the data slice covers
                    // bytes 20 through 119.
                    uint length = reader.ReadUInt32();
                    if ((long)checked(length + 4u) > reader.GetLength())
                        throw new BadImageFormatException();

                    data = checked(block.Slice((int)resource.GetOffset() + reader.GetPosition(), (int)length));
                    reader = new BlobReader(data);
                    return new ResourceLocation(reader);
                }

                if (resource.GetImplementation().GetTable() == ErrorCode.File)
                {
                    FileRow fileRow = store.Read((FileToken)resource.GetImplementation());
                    string fileName = store.Read(fileRow.GetName());
                    // A file that contains metadata is a module of the assembly, so the lookup
                    // recurses into that module, which must be an AttributedModule or
                    // NotSupportedException is thrown.
                    if ((fileRow.GetFlags() & FileFlags.ContainsNoMetadata) == 0)
                    {
                        Module module = Assembly.GetModule(fileName);
                        if (module == null)
                            throw new BadImageFormatException(StringTable4.Get(-661715571) + fileName + StringTable4.Get(-662460989));

                        if (module is AttributedModule attributedModule)
                            return attributedModule.ResolveTypeForward(name);

                        throw new NotSupportedException();
                    }

                    // A file without metadata is returned by name.
                    return new ResourceLocation(fileName);
                }

                if (resource.GetImplementation().GetTable() == ErrorCode.AssemblyRef)
                {
                    AssemblyName assemblyName = ReflectionExtensions4.GetAssemblyName((IMetadataHandle)resource.GetImplementation(), store);
                    // The host resolves the referenced assembly and the location wraps it.
                    return new ResourceLocation(host.ResolveAssembly(assemblyName, null));
                }

                // Any other implementation table is treated as a malformed image.
                throw new BadImageFormatException(ErrorMessages.UnexpectedImplementation());
            }
        }

        return default;
    }

    #endregion

    #region Type Source

    Type ITypeSource<Type>.GetSystemType() =>
        host.GetTypeByReference(ArgumentKind2.Type);

    /// <summary>
    /// Compares by reference-equality operator against the type the host returns for the type kind.
    /// </summary>
    bool ITypeSource<Type>.IsSystemType(Type type) =>
        type == host.GetTypeByReference(ArgumentKind2.Type);

    ElementKind ITypeSource<Type>.GetUnderlyingEnumType(Type enumType) =>
        ReflectionExtensions4.ToCorType(SignatureDecoder.GetElementType(GetEnumValueType(enumType)));

    public Type GetPrimitiveType(ElementKind kind) =>
        host.GetTypeByReference(ReflectionExtensions4.FromCorType(kind));

    /// <summary>
    /// Definition and reference handles are resolved with no generic context; the reader and kind
    /// arguments are not used.
    /// </summary>
    public Type GetTypeFromDefinition(AssemblyReader reader, TypeHandle handle, byte kind) =>
        ResolveTypeReference((Token2)handle, null);

    public Type GetTypeFromReference(AssemblyReader reader, ValueKey handle, byte kind) =>
        ResolveTypeReference((Token2)handle, null);

    public Type GetSZArrayType(Type elementType) => elementType.MakeArrayType();

    Type ITypeSource<Type>.GetTypeFromSerializedName(string name)
    {
        // Null or empty names yield null.
        if (string.IsNullOrEmpty(name))
            return null;

        // The name is first parsed in this module's context without throwing, and on failure
        // parsed again against the host's primary assembly's manifest module.
        Type type = TypeNameParser.Parse((IAssemblyResolver2)host, this, name, false);
        if (type == null)
        {
            Module manifestModule = ((AssemblyLoaderBase)host).GetPrimaryAssembly().ManifestModule;
            type = TypeNameParser.Parse((IAssemblyResolver2)host, manifestModule, name);
        }
        return type;
    }

    #endregion

    #region Type Map

    /// <summary>
    /// Function pointer types are not supported and throw.
    /// </summary>
    Type ITypeMap<Type, GenericArgumentSet>.MakeFunctionPointer(Slice<Type> signature) =>
        throw new NotSupportedException();

    /// <summary>
    /// Generic-parameter references index straight into the argument arrays, so a missing array or
    /// an index past its end throws.
    /// </summary>
    Type ITypeMap<Type, GenericArgumentSet>.GetMethodArgument(GenericArgumentSet arguments, int index) =>
        arguments.GetMethodArguments()[index];

    Type ITypeMap<Type, GenericArgumentSet>.GetTypeArgument(GenericArgumentSet arguments, int index) =>
        arguments.GetTypeArguments()[index];

    /// <summary>
    /// Custom modifiers and pinned markers are dropped and the unmodified type is returned.
    /// </summary>
    Type ITypeMap<Type, GenericArgumentSet>.WithCustomModifier(Type modifier, Type type, bool isRequired) => type;

    Type ITypeMap<Type, GenericArgumentSet>.GetPinnedType(Type type) => type;

    Type ITypeMap<Type, GenericArgumentSet>.GetTypeFromSpecification(AssemblyReader reader, GenericArgumentSet arguments, ZoneId handle, byte kind) =>
        ResolveTypeReference((Token2)handle, arguments);

    #endregion

    #region Attribute Provider

    Type IAttributeProvider<Type>.GetGenericInstantiation(Type genericType, ImmutableArray<Type> typeArguments)
    {
        // Only MemberLister types can be instantiated; anything else is treated as a malformed
        // image.
        if (!(genericType is MemberLister))
            throw new BadImageFormatException();

        // The generic type's metadata token is converted back to a handle and instantiated by the
        // member resolver with the attribute's type arguments.
        return GetMemberResolver().Resolve(this, MetadataTokenConverter.ToTypeHandle(genericType.MetadataToken), typeArguments.ToArray());
    }

    Type IAttributeProvider<Type>.GetArrayType(Type elementType, OffsetTable shape)
    {
        // Array, pointer and by-ref construction require a RuntimeTypeProxy element type and go
        // through the cached builders below.
        if (!(elementType is RuntimeTypeProxy proxy))
            throw new NotSupportedException();

        return ResolveArrayOfRank(proxy, shape.GetId());
    }

    Type IAttributeProvider<Type>.GetPointerType(Type elementType)
    {
        if (!(elementType is RuntimeTypeProxy proxy))
            throw new NotSupportedException();

        return ResolvePointerType(proxy);
    }

    Type IAttributeProvider<Type>.GetByReferenceType(Type elementType)
    {
        if (!(elementType is RuntimeTypeProxy proxy))
            throw new NotSupportedException();

        return ResolveByRefType(proxy);
    }

    #endregion

    #region Entry Point

    internal MethodInfo GetModuleInitializer(bool followFiles)
    {
        CorHeader header = GetModuleMetadata().GetMetadataReader().GetCorHeader();
        // A native entry point flag in the CLI header means there is no managed method to return.
        if ((header.Kind() & CodeFlags.NativeEntryPoint) != 0)
            return null;

        // An empty entry point token also yields null.
        PackedCode2 entryPoint = SessionExtensions.ToZtValue(header.Count());
        if (entryPoint.IsEmpty())
            return null;

        ErrorCode kind = entryPoint.GetKind();
        if (kind == ErrorCode.MethodDef)
            return (MethodInfo)base.ResolveMethod(VisitorExtensions.Resolve(entryPoint));

        // An entry point in another file is followed once: the named module must be an
        // AttributedModule, and the recursive call passes false so a second file hop throws
        // BadImageFormatException.
        if (kind == ErrorCode.File && followFiles)
        {
            AssemblyReader store = GetMetadataStore();
            FileRow file = VisitorExtensions.Accept((FileToken)entryPoint, store);
            string name = VisitorExtensions.AcceptName(file.GetName(), store);
            var module = assembly.GetModule(name) as AttributedModule;
            if (module is null)
                throw new NotSupportedException();
            return module.GetModuleInitializer(false);
        }

        throw new BadImageFormatException();
    }

    #endregion

    #region Attributes

    /// <summary>
    /// Creating attribute instances is not supported; CustomAttributes and GetCustomAttributesData
    /// return attribute data instead.
    /// </summary>
    public sealed override object[] GetCustomAttributes(bool inherit) =>
        throw ExceptionFactory2.AttributesNotSupported();

    public sealed override object[] GetCustomAttributes(Type attributeType, bool inherit) =>
        throw ExceptionFactory2.AttributesNotSupported();

    public sealed override bool IsDefined(Type attributeType, bool inherit) =>
        throw ExceptionFactory2.AttributesNotSupported();

    #endregion

    #region Binder

    internal Binder GetBinder()
    {
        // The binder is created on first use; concurrent first calls may each create one, and the
        // last write wins in the volatile field.
        Binder result = binder;
        if (result == null)
        {
            result = new ModuleBinder(GetHost());
            binder = result;
        }
        return result;
    }

    #endregion

    #region Type Caching

    /// <summary>
    /// Uses the type itself as the cache key.
    /// </summary>
    static RuntimeTypeProxy GetCachedRuntimeType<TType>(
        TType type,
        ConcurrentDictionary<TType, RuntimeTypeProxy> cache,
        Func<TType, RuntimeTypeProxy> factory)
        where TType : Type =>
        GetOrCacheRuntimeType<TType, TType>(type, type, cache, factory);

    static RuntimeTypeProxy GetOrCacheRuntimeType<TKey, TType>(
        TType type,
        TKey key,
        ConcurrentDictionary<TKey, RuntimeTypeProxy> cache,
        Func<TKey, RuntimeTypeProxy> factory)
        where TType : Type
    {
        // Types containing generic parameters bypass the cache and the factory runs on every call;
        // all others are created once per key via GetOrAdd.
        if (IsFullyResolvable(type))
            return cache.GetOrAdd(key, factory);

        return factory(key);
    }

    public Type ResolvePointerType(RuntimeTypeProxy type) =>
        GetCachedRuntimeType<RuntimeTypeProxy>(type, pointerTypes, GetMemberResolver().MakePointerType);

    public Type ResolveByRefType(RuntimeTypeProxy type) =>
        GetCachedRuntimeType<RuntimeTypeProxy>(type, byRefTypes, GetMemberResolver().MakeByRefType);

    public Type ResolveArrayType(RuntimeTypeProxy type) =>
        GetCachedRuntimeType<RuntimeTypeProxy>(type, arrayTypes, GetMemberResolver().Resolve);

    public Type ResolveArrayOfRank(RuntimeTypeProxy type, int rank)
    {
        // Ranks below 1 throw IndexOutOfRangeException.
        if (rank <= 0)
            throw new IndexOutOfRangeException();

        // The key pairs element type and rank, so rank 2 and rank 3 arrays of the same element
        // type are cached separately.
        return GetOrCacheRuntimeType<ValueTuple<RuntimeTypeProxy, int>, RuntimeTypeProxy>(
            type,
            new ValueTuple<RuntimeTypeProxy, int>(type, rank),
            arrayRankTypes,
            ResolveArrayRankKey);
    }

    Type ResolveTypeHandle(TypeHandle handle) => ResolveTypeReference((Token2)handle, null);

    Assembly LoadAssembly(AssemblyName name) => GetHost().ResolveAssembly(name, null);

    Type ResolveTypeInAssembly(Assembly assembly, string name, bool ignoreCase)
    {
        // Type.GetType passes a null assembly for names without an assembly qualifier; for a
        // qualified name the assembly is searched without throwing.
        bool throwOnError = false;
        if (assembly != null)
            return assembly.GetType(name, throwOnError, ignoreCase);

        // Unqualified names are looked up among this module's top-level types; a nil handle gives
        // null so Type.GetType applies its own throwOnError.
        TypeHandle handle = FindTypeHandle((Type)null, name, false);
        if (handle.IsNil())
            return null;

        return base.ResolveType(VisitorExtensions.Resolve(handle));
    }

    RuntimeTypeProxy ResolveArrayRankKey(ValueTuple<RuntimeTypeProxy, int> key) =>
        GetMemberResolver().Resolve(key.Item1, key.Item2);

    #endregion

    #region Fields

    /// <summary>
    /// Instantiator created from the host in the constructor and handed out by GetTypeLoader.
    /// </summary>
    readonly ModuleBase2 typeLoader;
    readonly IMemberResolver memberResolver;
    readonly string fullyQualifiedName;
    /// <summary>
    /// Module row read in the constructor; source of the scope name, version id and module
    /// attribute range.
    /// </summary>
    MetadataReader2 metadataReader;
    /// <summary>
    /// Pairs the metadata file (first) with its assembly reader (second); Dispose releases the
    /// first.
    /// </summary>
    readonly BoundPair metadataContext;
    string scopeName;
    /// <summary>
    /// Handles indexed by TypeCode value, built lazily by BuildTypeCodeTable.
    /// </summary>
    TypeHandle[] typeCodeHandles;
    readonly IAssemblyReflector host;
    /// <summary>
    /// Set only through SetAssembly; null until then.
    /// </summary>
    Assembly assembly;
    bool disposed;
    volatile Binder binder;

    /// <summary>
    /// Proxy per TypeDef handle, filled by GetRuntimeType.
    /// </summary>
    readonly ConcurrentDictionary<TypeHandle, RuntimeTypeProxy> handleTypeCache = new ConcurrentDictionary<TypeHandle, RuntimeTypeProxy>();
    /// <summary>
    /// Normalized type name to handle with ordinal keys; nil handles record names that were not
    /// found.
    /// </summary>
    readonly ConcurrentDictionary<string, TypeHandle> typeHandlesByName = new ConcurrentDictionary<string, TypeHandle>(StringComparer.Ordinal);
    /// <summary>
    /// Constructed pointer, by-ref, array and ranked-array types, keyed by element type (and rank),
    /// holding only fully resolvable types.
    /// </summary>
    readonly ConcurrentDictionary<RuntimeTypeProxy, RuntimeTypeProxy> pointerTypes = new ConcurrentDictionary<RuntimeTypeProxy, RuntimeTypeProxy>();
    readonly ConcurrentDictionary<RuntimeTypeProxy, RuntimeTypeProxy> byRefTypes = new ConcurrentDictionary<RuntimeTypeProxy, RuntimeTypeProxy>();
    readonly ConcurrentDictionary<RuntimeTypeProxy, RuntimeTypeProxy> arrayTypes = new ConcurrentDictionary<RuntimeTypeProxy, RuntimeTypeProxy>();
    readonly ConcurrentDictionary<ValueTuple<RuntimeTypeProxy, int>, RuntimeTypeProxy> arrayRankTypes = new ConcurrentDictionary<ValueTuple<RuntimeTypeProxy, int>, RuntimeTypeProxy>();

    #endregion

    sealed partial class TypeCacheClosure
    {
        /// <summary>
        /// Both fields are set before CreateType is handed to GetOrAdd in GetRuntimeType.
        /// </summary>
        public AttributedModule Owner;
        public TypeHandle Handle;
    }
}
