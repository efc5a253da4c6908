/*
 * Answers attribute queries for assemblies, types, methods, properties and events, whether their
 * assemblies are loaded normally or for reflection only. When the assembly is not reflection-only
 * and the requested attribute type does not derive from AttributeBase, each query is passed
 * straight to the runtime's GetCustomAttributes. Otherwise the code reads CustomAttributeData and
 * hands it to CreateAttributes, or to GetInheritedAttributes when parents must be searched. A
 * second group of methods compares types, attribute keys and assembly identities under
 * MemberLookupFlags. NormalizeFlags fills in default flags once and marks them Normalized, and the
 * imported Resolver supplies assembly translation and one input to those defaults.
 */
using Talrono.FX;
using Talrono.FX.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

#nullable enable

[Export(typeof(IAttributeResolver))]
sealed partial class CustomAttributeProvider : IAttributeResolver
{
    /// <summary>
    /// TranslateType maps types to runtime primitives only for assemblies whose name is in this
    /// list, compared case-insensitively; the same names also seed CoreLibraryGroups.
    /// </summary>
    static readonly string[] CoreLibraryNames =
    {
        StringTable4.airm(-662020291),
        StringTable4.airm(-662238024),
        StringTable4.airm(-662225758),
        StringTable4.airm(-662457626)
    };

    /// <summary>
    /// A single group holding one AssemblyIdentity5 per core library name, passed as the group
    /// argument of the comparison in IsSameName.
    /// </summary>
    static readonly AssemblyInfo[][] CoreLibraryGroups =
    {
        CoreLibraryNames.Select(e => new AssemblyIdentity5(e)).ToArray()
    };

    /// <summary>
    /// The name of the assembly that defines object in the running process; NormalizeAssemblyName
    /// rewrites several names to its simple name.
    /// </summary>
    static readonly AssemblyName CoreLibraryAssemblyName = typeof(object).Assembly.GetName();

    /// <summary>
    /// Lazy defers creating the locator until Value is first read, which happens only in
    /// TranslateType and ApplyDefaultFlags.
    /// </summary>
    readonly Lazy<ResourceFileLocator> resolver;

    /// <summary>
    /// Filled by composition; because it is required and init-only, every instance has it set at
    /// construction, and only this class can read it.
    /// </summary>
    [Import]
    public required Lazy<ResourceFileLocator> Resolver
    {
        private get => resolver;
        init => resolver = value;
    }

    /// <summary>
    /// Returns a collection of all of the CustomAttributeData objects for attributes that are applied to
    /// a particular member.
    /// </summary>
    public IEnumerable<CustomAttributeData> GetAttributeData(MemberInfo member)
    {
        try
        {
            return member.GetCustomAttributesData();
        }
        catch (FileNotFoundException ex) when (ex.TargetSite is not null)
        {
            // Only a file-not-found HRESULT with a matching exception source and target site,
            // raised for a method or type, is turned into an empty result; any other failure falls
            // through to the rethrow.
            if (Marshal.GetHRForException(ex) == unchecked((int)0x80070002) &&
                ex.Source == StringTable4.airm(-662451346) &&
                ex.TargetSite.ToString() == StringTable4.airm(-662020145) &&
                (member.MemberType == MemberTypes.Method || member.MemberType == MemberTypes.TypeInfo))
            {
                return Array.Empty<CustomAttributeData>();
            }

            // A bare throw keeps the original stack trace of the FileNotFoundException.
            throw;
        }
    }

    #region Assembly Attributes

    /// <summary>
    /// Returns all of the objects derived from Attribute and defined on an assembly.
    /// </summary>
    public IEnumerable<T> GetAssemblyAttributes<T>(Assembly assembly, bool inherit, MemberLookupFlags flags = default) where T : Attribute
    {
        return GetAssemblyAttributes(assembly, typeof(T), inherit, flags).Cast<T>();
    }

    /// <summary>
    /// True only for strict subclasses, so AttributeBase itself is false; true types take the data
    /// path even in normally loaded assemblies.
    /// </summary>
    static bool IsAttributeType(Type type)
    {
        return type.IsSubclassOf(typeof(AttributeBase));
    }

    /// <summary>
    /// Returns all of the objects derived from Attribute defined on an assembly.
    /// </summary>
    public IEnumerable<object> GetAssemblyAttributes(Assembly assembly, Type attributeType, bool inherit, MemberLookupFlags flags = default)
    {
        // Reflection-only assemblies cannot create attribute instances through
        // GetCustomAttributes, so they go through their data; on that path inherit is ignored
        // because assemblies have no parents.
        if (assembly.ReflectionOnly || IsAttributeType(attributeType))
            return CreateAttributes(assembly.GetCustomAttributesData(), attributeType, flags);

        return assembly.GetCustomAttributes(attributeType, inherit);
    }

    public IEnumerable<T> GetTypeAttributes<T>(Type type, bool inherit, MemberLookupFlags flags) where T : Attribute
    {
        return ResolveTypeAttributes(type, typeof(T), inherit, flags).Cast<T>();
    }

    public IEnumerable<object> ResolveTypeAttributes(Type type, Type attributeType, bool inherit, MemberLookupFlags flags)
    {
        // Runtime fast path; every other case below works from attribute data.
        if (!type.Assembly.ReflectionOnly && !IsAttributeType(attributeType))
            return type.GetCustomAttributes(attributeType, inherit);

        // Arrays, pointers and by-ref types have an element type and carry no attributes of their
        // own, so they yield nothing.
        if (type.GetElementType() is not null)
            return Array.Empty<object>();
        // Attributes are stored on the generic definition, so for example List<int> is looked up
        // as List<>.
        if (type.IsGenericType && !type.IsGenericTypeDefinition)
            type = type.GetGenericTypeDefinition();

        // The parent walk is skipped when it cannot add anything: either inherit is false, or the
        // attribute type is sealed and its usage says not inherited. An unsealed type still walks
        // because a derived attribute type could be inheritable.
        if (!inherit || attributeType.IsSealed && !GetAttributeUsage(attributeType).Inherited)
            return CreateAttributes(GetAttributeData(type), attributeType, flags);

        return GetInheritedAttributes(type, attributeType, inherit, flags);
    }

    /// <summary>
    /// Types step to their base type; methods, properties and events find the same member one level
    /// up through their accessors; any other member has no parent. Properties default to their
    /// index parameter types so indexers are matched by signature.
    /// </summary>
    MemberInfo? GetParentDefinition(MemberInfo member, Type[]? parameterTypes)
    {
        return
            member is Type asType ? asType.BaseType :
            member is MethodInfo asMethod ? GetParentDefinition(asMethod) :
            member is PropertyInfo asProperty ? GetParentDefinition(asProperty, parameterTypes ?? asProperty.GetIndexParameters().Select(e => e.ParameterType).ToArray()) :
            member is EventInfo asEvent ? GetParentDefinition(asEvent) :
            null;
    }

    AttributeUsageAttribute GetAttributeUsage(Type type)
    {
        // When the type's full name equals the key used below, usage is fixed as Class with the
        // default AllowMultiple false and Inherited true, without reading any attribute data.
        if (type.FullName.Equals(StringTable4.airm(-662386372), StringComparison.Ordinal))
            return new(AttributeTargets.Class);

        List<AttributeUsageAttribute> r;
        // A reflection-only type cannot produce an AttributeUsageAttribute instance, so one is
        // rebuilt from its data: constructor argument 0 gives the targets, and the AllowMultiple
        // and Inherited named arguments are copied over.
        if (type.Assembly.ReflectionOnly)
        {
            r = GetMemberAttributeData(type, (AttributeKey)StringTable4.airm(-662386372), false)
                .Where(e => e.IsValid())
                .Select(e =>
                {
                    var r = new AttributeUsageAttribute((AttributeTargets)e.ConstructorArguments[0].Value!);
                    foreach (var e2 in e.NamedArguments)
                    {
                        switch (e2.MemberName)
                        {
                            case "AllowMultiple":
                                r.AllowMultiple = (bool)e2.TypedValue.Value!;
                                break;
                            case "Inherited":
                                r.Inherited = (bool)e2.TypedValue.Value!;
                                break;
                        }
                    }
                    return r;
                })
                .Take(2) // we are interested in only two instances to detect an error
                .ToList();
        }
        else
        {
            // At most two are read either way, which is enough to tell one usage from more than
            // one.
            r = type.GetCustomAttributes<AttributeUsageAttribute>(false).Take(2).ToList();
        }

        // Exactly one usage is returned; two throw a FormatException naming the type; none gives
        // All with AllowMultiple false and Inherited true.
        if (r.Count == 1)
            return r[0];

        if (r.Count != 0)
            throw new FormatException(string.Format(StringTable4.airm(-662020187), type.AssemblyQualifiedName));

        return new(AttributeTargets.All);
    }

    /// <summary>
    /// Each element is cast to Type during enumeration, so an element that is not a Type throws
    /// InvalidCastException.
    /// </summary>
    bool IsAttributeAllowed(Type type, bool inherit, IEnumerable? usageTypes)
    {
        var asUsageType = usageTypes is null ? null : usageTypes.Cast<object>().Select(e => (Type)e);
        return IsAttributeAllowed(type, inherit, asUsageType);
    }

    /// <summary>
    /// Decides whether another instance of the attribute type may be added: with inherit, a
    /// non-inherited usage is refused, and if usageTypes already holds the type, the answer is its
    /// AllowMultiple.
    /// </summary>
    bool IsAttributeAllowed(Type type, bool inherit, IEnumerable<Type>? usageTypes)
    {
        AttributeUsageAttribute? attributeUsage = null;

        if (inherit)
        {
            // Check to see if this attribute is usable with inherit=true

            attributeUsage = GetAttributeUsage(type);
            if (!attributeUsage.Inherited)
                return false;
        }

        if (usageTypes is not null)
        {
            foreach (var e in usageTypes)
            {
                if (e == type)
                {
                    // The ??= reuses the usage read for the inherit check, so it is fetched at
                    // most once.
                    attributeUsage ??= GetAttributeUsage(type);
                    return attributeUsage.AllowMultiple;
                }
            }
        }

        // Not yet present and not blocked by inheritance, so the attribute is allowed.
        return true;
    }

    #endregion Assembly Attributes

    #region MemberInfo Attributes

    /// <summary>
    /// Returns all of the objects derived from Attribute that are defined on this member.
    /// </summary>
    public IEnumerable<T> GetMemberAttributes<T>(MemberInfo member, bool inherit, MemberLookupFlags flags = default) where T : Attribute
    {
        return GetMemberAttributes(member, typeof(T), inherit, flags).Cast<T>();
    }

    /// <summary>
    /// Returns all of the objects derived from Attribute that are defined on this member.
    /// </summary>
    public IEnumerable<object> GetMemberAttributes(MemberInfo member, Type attributeType, bool inherit, MemberLookupFlags flags = default)
    {
        // The owning type is only needed to test ReflectionOnly: a type is its own owner, and any
        // other member uses its declaring type.
        var memberType = member.MemberType;
        Type type = memberType is MemberTypes.TypeInfo or MemberTypes.NestedType
            ? (Type)member
            : member.DeclaringType!;

        if (!type.Assembly.ReflectionOnly && !IsAttributeType(attributeType))
            return member.GetCustomAttributes(attributeType, inherit);

        // Fields, constructors and other member kinds fall to the last arm and return only their
        // own attributes, without a parent walk.
        return memberType switch
        {
            MemberTypes.Event => GetEventAttributes((EventInfo)member, attributeType, inherit, flags),
            MemberTypes.Property => GetPropertyAttributes((PropertyInfo)member, attributeType, inherit, flags),
            MemberTypes.TypeInfo or MemberTypes.NestedType => ResolveTypeAttributes(type, attributeType, inherit, flags),
            MemberTypes.Method => ResolveMethodAttributes((MethodInfo)member, attributeType, inherit, flags),
            _ => CreateAttributes(GetAttributeData(member), attributeType, flags),
        };
    }

    /// <summary>
    /// Returns all of the objects derived from Attribute that are defined on this event.
    /// </summary>
    public IEnumerable<object> GetEventAttributes(EventInfo eventInfo, Type attributeType, bool inherit, MemberLookupFlags flags)
    {
        // Attribute.GetCustomAttributes is used because MemberInfo.GetCustomAttributes ignores
        // inherit for events and properties.
        if (!eventInfo.DeclaringType!.Assembly.ReflectionOnly && !IsAttributeType(attributeType))
            return Attribute.GetCustomAttributes(eventInfo, attributeType, inherit);

        // Only a public add accessor counts here, so an event whose add method is not public
        // yields no attributes.
        var mi = eventInfo.GetAddMethod();
        if (mi is null)
            return Array.Empty<object>();

        // Only a virtual accessor declared outside an interface can have an overridden parent;
        // every other case returns the event's own data.
        if (!inherit || !mi.IsVirtual || mi.DeclaringType!.IsInterface || attributeType.IsSealed && !GetAttributeUsage(attributeType).Inherited)
            return CreateAttributes(GetAttributeData(eventInfo), attributeType, flags);

        return GetInheritedAttributes(eventInfo, attributeType, inherit, flags);
    }

    static EventInfo? GetParentDefinition(EventInfo eventInfo)
    {
        // Non-public accessors are included here, unlike the public-only check in
        // GetEventAttributes. The parent event is then looked up by name on the type that declares
        // the parent accessor.
        var method = eventInfo.GetAddMethod(true);
        if (method is not null)
        {
            method = GetParentDefinition(method);
            if (method is not null)
            {
                return method.DeclaringType!.GetEvent(eventInfo.Name);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns all of the objects derived from Attribute that are defined on this property.
    /// </summary>
    public IEnumerable<object> GetPropertyAttributes(PropertyInfo property, Type attributeType, bool inherit, MemberLookupFlags flags)
    {
        if (!property.DeclaringType!.Assembly.ReflectionOnly && !IsAttributeType(attributeType))
            return Attribute.GetCustomAttributes(property, attributeType, inherit);

        // The getter is preferred and the setter is the fallback, both public only; a property
        // with neither returns nothing.
        var mi = property.GetGetMethod() ?? property.GetSetMethod();
        if (mi is null)
            return Array.Empty<object>();

        if (!inherit || !mi.IsVirtual || mi.DeclaringType!.IsInterface || attributeType.IsSealed && !GetAttributeUsage(attributeType).Inherited)
            return CreateAttributes(GetAttributeData(property), attributeType, flags);

        return GetInheritedAttributes(property, attributeType, inherit, flags);
    }

    static PropertyInfo? GetParentDefinition(PropertyInfo property, Type[]? parameterTypes)
    {
        // Works like the event case: the parent of the accessor is found first, then the property
        // on that accessor's declaring type.
        var mi = property.GetGetMethod(true) ?? property.GetSetMethod(true);
        if (mi is not null)
        {
            mi = GetParentDefinition(mi);
            if (mi is not null)
            {
                // DeclaredOnly with matching name, return type and parameter types selects the
                // overload on exactly that parent type.
                return mi.DeclaringType!.GetProperty(
                    property.Name,
                    BindingFlags.Public |
                    BindingFlags.NonPublic |
                    BindingFlags.Instance |
                    BindingFlags.DeclaredOnly,
                    null,
                    property.PropertyType,
                    parameterTypes,
                    null);
            }
        }
        return null;
    }

    #endregion MemberInfo Attributes

    #region MethodInfo Attributes

    /// <summary>
    /// Returns all of the objects derived from Attribute that are defined on this method.
    /// </summary>
    public IEnumerable<T> GetMethodAttributes<T>(MethodInfo method, bool inherit, MemberLookupFlags flags) where T : Attribute
    {
        return ResolveMethodAttributes(method, typeof(T), inherit, flags).Cast<T>();
    }

    public IEnumerable<object> ResolveMethodAttributes(MethodInfo method, Type attributeType, bool inherit, MemberLookupFlags flags)
    {
        if (!method.DeclaringType!.Assembly.ReflectionOnly && !IsAttributeType(attributeType))
            return method.GetCustomAttributes(attributeType, inherit);

        // Open the method to its generic definition, since attributes are stored on the definition
        // and not on each instantiation.
        if (method.IsGenericMethod && !method.IsGenericMethodDefinition)
            method = method.GetGenericMethodDefinition();

        // Retrieving attributes for methods can be complex.  Consider the following
        // code.  B overrides Foo, and C overrides Foo making it final.  What should
        // GetAttributes for method be called for the B, C, and A methods be?  Since a
        // user applied attribute could be applied to B and not to A, B must keep
        // its own custom attribute list. So custom attributes applied to a method
        // will not be available to that method's introduced virtual parents. This
        // means that custom attributes will only be available as the method's introduced
        // virtual parents. This also means that to check for attributes on any virtual method in
        // the VM, GetAttributes must be called on each virtual method up a method's inheritance hierarchy.

        if (!inherit || !method.IsVirtual || method.DeclaringType!.IsInterface || attributeType.IsSealed && !GetAttributeUsage(attributeType).Inherited)
            return CreateAttributes(GetAttributeData(method), attributeType, flags);

        return GetInheritedAttributes(method, attributeType, inherit, flags);
    }

    /// <summary>
    /// Climbs base types and returns the first declared method that has the same name and the same
    /// GetBaseDefinition. Example: A.Foo is virtual, B overrides it and C overrides B; from C.Foo
    /// the base definition is A.Foo, and B.Foo also has A.Foo as its base definition, so B.Foo is
    /// returned. A method that is not virtual is its own base definition and finds nothing.
    /// </summary>
    static MethodInfo? GetParentDefinition(MethodInfo method)
    {
        var type = method.DeclaringType!;
        var baseMethod = method.GetBaseDefinition();
        string name = method.Name;
        for (; ; )
        {
            type = type.BaseType;
            if (type is null)
                break;

            foreach (MethodInfo methodInfo in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                if (methodInfo.Name == name && methodInfo.GetBaseDefinition() == baseMethod)
                    return methodInfo;
            }
        }
        return null;
    }

    #endregion MethodInfo Attributes

    #region Type Compare

    /// <summary>
    /// Compares two types.
    /// </summary>
    public bool IsSameType(Type? x, Type? y, MemberLookupFlags flags = default)
    {
        // Reference equality covers both being null and both being the same Type object.
        if (x == y)
            return true;

        if (x is null || y is null)
            return false;

        // Defaults are applied here once, so the recursive array call receives flags already
        // marked Normalized.
        flags = NormalizeFlags(flags, null);

        // Arrays match only arrays of equal rank with matching element types, so int[] and int[,]
        // differ.
        if (x.IsArray)
        {
            if (!y.IsArray)
                return false;

            if (x.GetArrayRank() != y.GetArrayRank())
                return false;

            return IsSameType(x.GetElementType()!, y.GetElementType()!, flags);
        }

        if (y.IsArray)
            return false;

        // The value and enum kinds must agree before any names are compared.
        if (x.IsValueType != y.IsValueType)
            return false;

        if (x.IsEnum != y.IsEnum)
            return false;

        // With IgnoreTypeName, only full names are compared, and assembly identity is checked
        // through IsSameName only when AllowGenericDefinition is also set. Otherwise the full
        // assembly-qualified strings, including version, culture and key token, must be equal.
        if ((flags & MemberLookupFlags.IgnoreTypeName) != 0)
        {
            if (!x.FullName!.Equals(y.FullName, StringComparison.Ordinal))
                return false;

            if ((flags & MemberLookupFlags.AllowGenericDefinition) != 0 &&
                !IsSameName(AssemblyIdentity5.lfa(x.Assembly.GetName()), AssemblyIdentity5.lfa(y.Assembly.GetName()), flags))
            {
                return false;
            }
        }
        else
        {
            if (!x.AssemblyQualifiedName!.Equals(y.AssemblyQualifiedName, StringComparison.Ordinal))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Matches on simple name and public key token contents only; version and culture play no part,
    /// and two null names count as equal.
    /// </summary>
    static bool IsSameAssemblyName(AssemblyName? x, AssemblyName? y)
    {
        if (x is null && y is null)
            return true;

        if (x is null || y is null)
            return false;

        return
            x.Name == y.Name &&
            ArrayEqualityComparer.Equals(x.GetPublicKeyToken(), y.GetPublicKeyToken());
    }

    #endregion Type Compare

    #region Internal APIs

    /// <summary>
    /// Array arguments arrive as a collection of typed arguments and are rebuilt as a real array of
    /// the target element type, converting each element recursively. Enum elements are stored as
    /// their underlying integers, so Enum.ToObject turns them back into the enum type.
    /// </summary>
    static object? ConvertArgument(CustomAttributeTypedArgument argument, Type targetType)
    {
        var o = argument.Value;

        if (argument.ArgumentType.IsArray && o is IReadOnlyCollection<CustomAttributeTypedArgument> args)
        {
            int cArgs = args.Count;

            // An array argument cannot be placed in a parameter that is not an array, so this is
            // an error.
            if (!targetType.IsArray)
                throw new Exception(StringTable4.airm(-662024074));

            var t = targetType.GetElementType()!;
            var result = Array.CreateInstance(t, cArgs);
            // A zero-length argument still produces an empty array of the right element type.
            if (cArgs != 0)
            {
                bool enumType = t.IsEnum;

                int j = 0;
                foreach (var arg in args)
                {
                    var value = ConvertArgument(arg, t);
                    if (enumType)
                        value = Enum.ToObject(t, value!);

                    result.SetValue(value, j++);
                }
            }
            return result;
        }

        // Scalar values are returned as stored in the attribute data.
        return o;
    }

    /// <summary>
    /// Values that are not a Type pass through unchanged. With resolve, a runtime type is moved
    /// into the assembly the resolver maps it to. Without resolve, a reflection-only type is
    /// brought back to a runtime type, either through the resolver or, for core libraries, by a
    /// fixed name table.
    /// </summary>
    object? TranslateType(object? value, bool resolve)
    {
        if (value is null)
            return null;

        if (value is not Type type)
            return value;

        var assembly = type.Assembly;
        if (resolve)
        {
            if (!assembly.ReflectionOnly)
            {
                var identity = AssemblyIdentity5.lfa(assembly.GetName());
                AssemblyInfo? resolved = Resolver.Value.whw(identity);
                // When the resolver has no match, the original type is kept.
                if (resolved is null)
                    return value;

                // throwOnError is true and ignoreCase is false, so a missing type throws instead
                // of returning null.
                return Resolver.Value.LoadAssembly(resolved, null).GetType(type.FullName!, true, false);
            }
            return value;
        }

        if (!assembly.ReflectionOnly)
            return value;

        var reflectionIdentity = AssemblyIdentity5.lfa(assembly.GetName());
        var loaded = Resolver.Value.whv(reflectionIdentity);
        if (loaded is not null)
            return Assembly.Load(loaded.__n6debaada62c6db6708df5e97()).GetType(type.FullName!, true, false);

        // IndexOf returns -1 when the assembly name is not one of the core library names; in that
        // case the type is left as it is.
        if (EnumerableEx.IndexOf(CoreLibraryNames, reflectionIdentity.bcwp, StringComparer.OrdinalIgnoreCase) == -1)
            return value;

        var fullName = type.FullName;
        if (fullName is null)
            return value;

        // Each listed full name maps to one built-in runtime type; any other core type falls
        // through and stays reflection-only.
        if (fullName == StringTable4.airm(-662414143))
            return typeof(Type);
        if (fullName == StringTable4.airm(-662414121))
            return typeof(string);
        if (fullName == StringTable4.airm(-662020742))
            return typeof(char);
        if (fullName == StringTable4.airm(-662020639))
            return typeof(short);
        if (fullName == StringTable4.airm(-662020643))
            return typeof(ushort);
        if (fullName == StringTable4.airm(-662231675))
            return typeof(int);
        if (fullName == StringTable4.airm(-662231617))
            return typeof(uint);
        if (fullName == StringTable4.airm(-662231638))
            return typeof(long);
        if (fullName == StringTable4.airm(-662231485))
            return typeof(ulong);
        if (fullName == StringTable4.airm(-662213617))
            return typeof(bool);
        if (fullName == StringTable4.airm(-662020663))
            return typeof(float);
        if (fullName == StringTable4.airm(-662020827))
            return typeof(double);

        return value;
    }

    /// <summary>
    /// The cast throws if the translated object does not fit T.
    /// </summary>
    T? TranslateValue<T>(T? value, bool resolve)
    {
        return (T?)TranslateType(value, resolve);
    }

    #endregion Internal APIs

    #region Attribute Keys

    /// <summary>
    /// Unless AllowInheritNonExistent is set, an implemented interface with the key's name matches
    /// first. Then the type and each base type are tried by full name. The assembly is compared
    /// only when the key carries one.
    /// </summary>
    public bool MatchesType(AttributeKey key, Type type, MemberLookupFlags flags = default)
    {
        var name = key.bgmb();
        AssemblyInfo? assemblyName = key.bdeg;
        flags = NormalizeFlags(flags, null);
        if ((flags & MemberLookupFlags.AllowInheritNonExistent) == 0)
        {
            Type? i = type.GetInterface(name);
            if (i is not null && (assemblyName is null || IsSameName(assemblyName, AssemblyIdentity5.lfa(i.Assembly.GetName()), flags)))
                return true;
        }

        for (Type? i = type; i is not null; i = i.BaseType)
        {
            if (i.FullName == name && (assemblyName is null || IsSameName(assemblyName, AssemblyIdentity5.lfa(i.Assembly.GetName()), flags)))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only the full name of the attribute constructor's declaring type is compared; the key's
    /// assembly is not checked here.
    /// </summary>
    public bool HasAttribute(CustomAttributeData attributeData, AttributeKey key)
    {
        var constructor = attributeData.Constructor;
        if (constructor is null)
            return false;

        var declaringType = constructor.DeclaringType;
        if (declaringType is null)
            return false;

        return declaringType.FullName == key.bgmb();
    }

    /// <summary>
    /// Returns a list of CustomAttributeData objects representing the
    /// customized attributes of the specified assembly.
    /// </summary>
    public IEnumerable<CustomAttributeData> GetAssemblyAttributeData(Assembly assembly, AttributeKey key, bool inherit)
    {
        // inherit is not used, because assembly attributes have no inheritance.
        return FilterAttributes(assembly.GetCustomAttributesData(), key);
    }

    /// <summary>
    /// Returns a list of CustomAttributeData objects representing the
    /// customized attributes of the specified member.
    /// </summary>
    public IEnumerable<CustomAttributeData> GetMemberAttributeData(MemberInfo member, AttributeKey key, bool inherit)
    {
        return EnumerateAttributeData(member, inherit, key);
    }

    public IEnumerable<CustomAttributeData> FilterAttributes(IEnumerable<CustomAttributeData> attributes, AttributeKey key)
    {
        // Filtering is lazy, so HasAttribute runs only as the result is enumerated.
        return attributes.Where(e => HasAttribute(e, key));
    }

    /// <summary>
    /// Returns a list of CustomAttributeData objects representing the
    /// customized attributes of the specified member.
    /// </summary>
    public IEnumerable<CustomAttributeData> GetAttributeData(MemberInfo member, bool inherit)
    {
        return EnumerateAttributeData(member, inherit, null);
    }

    public bool MatchesMember(AttributeKey key, ScopedItem item, MemberLookupFlags flags = default)
    {
        return FindMatchingNode(key, item, flags) != null;
    }

    /// <summary>
    /// Distinct keeps a node reached by more than one route from being tested twice, and the first
    /// match in enumeration order wins.
    /// </summary>
    SceneNode? FindMatchingNode(AttributeKey key, ScopedItem item, MemberLookupFlags flags)
    {
        var name = key.bgmb();
        AssemblyInfo? assemblyName = key.bdeg;
        flags = NormalizeFlags(flags, null);
        bool includeInterfaces = (flags & MemberLookupFlags.AllowInheritNonExistent) == 0;
        foreach (var i in EnumerateNodes(item, includeInterfaces).Distinct())
        {
            // The node's assembly name is taken from its root and is compared only when the key
            // names an assembly.
            if (i.GetPath() == name &&
                (assemblyName is null || IsSameName(assemblyName, i.GetRoot().__n7f6f956d4dbc99cf1c62451a().__n77da3365858d176a21e9da0f(), flags)))
            {
                return i;
            }
        }

        return null;
    }

    /// <summary>
    /// Both null match and one null does not; otherwise the full names must be equal. There is no
    /// base-type walk here, unlike MatchesType.
    /// </summary>
    public bool IsTypeMatch(Type? type, AttributeKey? key, MemberLookupFlags flags = default)
    {
        if (type is null && key is null)
            return true;

        if (type is null || key is null)
            return false;

        if (type.FullName != key.bgmb())
            return false;

        AssemblyInfo? assemblyName = key.bdeg;
        if (assemblyName is not null)
        {
            if (!IsSameName(assemblyName, AssemblyIdentity5.lfa(type.Assembly.GetName()), flags))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Same rules as IsTypeMatch, applied to a scoped item's path and the assembly reached through
    /// its chain of calls.
    /// </summary>
    public bool IsMemberMatch(ScopedItem? item, AttributeKey? key, MemberLookupFlags flags = default)
    {
        if (item is null && key is null)
            return true;

        if (item is null || key is null)
            return false;

        if (item.GetPath() != key.bgmb())
            return false;

        AssemblyInfo? assemblyName = key.bdeg;
        if (assemblyName is not null)
        {
            if (!IsSameName(assemblyName, item.__n6dfbe20226196d20abedf0db().bfsu().amau().aytc(), flags))
                return false;
        }

        return true;
    }

    public bool IsSameName(AssemblyInfo? x, AssemblyInfo? y, MemberLookupFlags flags = default)
    {
        // The casts to object force a reference comparison and bypass any overloaded equality
        // operator.
        if ((object?)x == (object?)y)
            return true;

        if (x is null || y is null)
            return false;

        // Both names are normalized with the same flags before the grouped, loose comparison.
        x = NormalizeAssemblyName(x, flags);
        y = NormalizeAssemblyName(y, flags);
        return jgq.bahc(x, y, CoreLibraryGroups, NameComparer.Loose());
    }

    /// <summary>
    /// Without AllowGenericDefinition, the name is returned untouched. With UnifyCoreLibrary, some
    /// simple names are rewritten to a shared name, several of them only after a nested IsSameName
    /// confirms a reference identity. Those nested calls pass Normalized alone, so NormalizeFlags
    /// adds no defaults to them.
    /// </summary>
    AssemblyInfo NormalizeAssemblyName(AssemblyInfo assemblyName, MemberLookupFlags flags)
    {
        flags = NormalizeFlags(flags, null);
        if ((flags & MemberLookupFlags.AllowGenericDefinition) == 0)
            return assemblyName;

        string name = assemblyName.bdri;
        if ((flags & MemberLookupFlags.UnifyCoreLibrary) != 0)
        {
            if (name.Equals(StringTable4.airm(-662225309), StringComparison.OrdinalIgnoreCase))
            {
                if (IsSameName(assemblyName, new AssemblyIdentity5(StringTable4.airm(-662024170)), MemberLookupFlags.Normalized))
                    name = StringTable4.airm(-662375275);
            }
            else if (name.Equals(StringTable4.airm(-662225758), StringComparison.OrdinalIgnoreCase) ||
                name.Equals(StringTable4.airm(-662451346), StringComparison.OrdinalIgnoreCase))
            {
                name = CoreLibraryAssemblyName.Name;
            }
            else if (name.Equals(StringTable4.airm(-662225369), StringComparison.OrdinalIgnoreCase))
            {
                if (IsSameName(assemblyName, new AssemblyIdentity5(StringTable4.airm(-662023940)), MemberLookupFlags.Normalized))
                    name = StringTable4.airm(-662457626);
            }
            else if (name.Equals(StringTable4.airm(-662228380), StringComparison.OrdinalIgnoreCase))
            {
                if (IsSameName(assemblyName, new AssemblyIdentity5(StringTable4.airm(-662023845)), MemberLookupFlags.Normalized))
                    name = StringTable4.airm(-662457626);
            }
            else if (name.Equals(StringTable4.airm(-662228171), StringComparison.OrdinalIgnoreCase))
            {
                if (IsSameName(assemblyName, new AssemblyIdentity5(StringTable4.airm(-662023920)), MemberLookupFlags.Normalized))
                    name = CoreLibraryAssemblyName.Name;
            }
            else if (name.Equals(StringTable4.airm(-662023687), StringComparison.OrdinalIgnoreCase) &&
                IsSameName(assemblyName, new AssemblyIdentity5(StringTable4.airm(-662023782)), MemberLookupFlags.Normalized))
            {
                name = StringTable4.airm(-661977768);
            }
        }

        // The identity is rebuilt from the simple name, which may have been rewritten.
        return AssemblyIdentity5.beif(name);
    }

    /// <summary>
    /// The Normalized bit marks flags whose defaults have already been applied, so passing them
    /// through several methods never changes them again.
    /// </summary>
    MemberLookupFlags NormalizeFlags(MemberLookupFlags flags, Type? type)
    {
        if ((flags & MemberLookupFlags.Normalized) != 0)
            return flags;

        return ApplyDefaultFlags(flags, type) | MemberLookupFlags.Normalized;
    }

    /// <summary>
    /// Defaults are added only when the caller set none of the three flags, so setting any one of
    /// them turns defaults off. They are added if the resolver reports it is resolved, or if the
    /// given type comes from the named assembly or is an attribute type. When type is null, only
    /// the resolver's state decides.
    /// </summary>
    MemberLookupFlags ApplyDefaultFlags(MemberLookupFlags flags, Type? type)
    {
        const MemberLookupFlags defaultFlags =
            MemberLookupFlags.IgnoreTypeName |
            MemberLookupFlags.AllowGenericDefinition |
            MemberLookupFlags.UnifyCoreLibrary;

        if ((flags & defaultFlags) == 0)
        {
            if (Resolver.Value.GetIsResolved())
            {
                flags |= defaultFlags;
            }
            else if (type is not null)
            {
                if (type.Assembly.GetName().Name == StringTable4.airm(-662422198) || IsAttributeType(type))
                    flags |= defaultFlags;
            }
        }

        return flags;
    }

    #endregion Attribute Keys
}
