/*
 * Builds reflection CustomAttributeData for a module: it enumerates module-level attributes, finds
 * type references by full name, and synthesizes attribute records for types in the host's core
 * assembly. Most Create methods look up a type by a StringTable4 name, return null when that
 * lookup yields nothing, pick a constructor, and wrap it with its arguments in LazyAttributeData.
 * The MarshalAs and int-valued builders fill their argument lists up front. The DllImport builder
 * instead hands DllImportHolder.CreateArguments over as a factory, so those arguments come later.
 * LazyAttributeData then serves the lists through the CustomAttributeData overrides.
 */
using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

internal static partial class AttributeHelper
{
    /// <summary>
    /// Goes through the assembly's module, so it yields the same sequence as EnumerateAttributesOf
    /// on that module.
    /// </summary>
    public static IEnumerable<CustomAttributeData> EnumerateAttributes(ReflectedAssembly assembly) => EnumerateAttributesOf(assembly.GetModule());

    /// <summary>
    /// Only a token whose kind is ErrorCode.Assembly yields the module's attributes. Every other
    /// kind gets a shared empty array rather than null, so callers can enumerate the result without
    /// checking it.
    /// </summary>
    public static IEnumerable<CustomAttributeData> EnumerateAttributesFor(AttributedModule module, Token2 token)
    {
        // Filter only the certain context types.
        if (token.GetKind() != ErrorCode.Assembly)
            return Array.Empty<CustomAttributeData>();

        return EnumerateAttributesOf(module);
    }

    /// <summary>
    /// Like EnumerateAttributes, this simply forwards to the module-level enumerator.
    /// </summary>
    internal static IEnumerable<ResolvedType> EnumerateResolvedTypes(ReflectedAssembly assembly) => EnumerateResolvedTypesOf(assembly.GetModule());

    /// <summary>
    /// Joins the normalized namespace and name of a type reference with a separator from
    /// StringTable4. For namespace "A" and name "B" it returns "A" + separator + "B". With an empty
    /// or null namespace it returns the bare name, so global types carry no leading separator.
    /// </summary>
    static string BuildFullTypeName(ITypeRef typeRef, AssemblyReader reader)
    {
        string name = TextUtil.Normalize(VisitorExtensions.AcceptName(typeRef.GetNameHandle(), reader));
        string ns = TextUtil.Normalize(SessionExtensions.FormatName(typeRef.GetNamespaceHandle(), reader));

        if (!String.IsNullOrEmpty(ns))
            return ns + StringTable4.GetString(-662455331) + name;

        return name;
    }

    /// <summary>
    /// Forwards to FindResolvedType on the assembly's module, so the same null-on-empty and
    /// first-match rules apply.
    /// </summary>
    internal static ResolvedType ResolveType(ReflectedAssembly assembly, string typeName, bool ignoreCase)
    {
        return FindResolvedType(assembly.GetModule(), typeName, ignoreCase);
    }

    /// <summary>
    /// A linear scan over the module's type references that returns on the first reference whose
    /// built full name matches. Returns null for a null or empty name, and also when nothing
    /// matches.
    /// </summary>
    internal static ResolvedType FindResolvedType(AttributedModule module, string typeName, bool ignoreCase)
    {
        if (String.IsNullOrEmpty(typeName))
            return null;

        AssemblyReader assembly = module.GetMetadataStore();

        // The using block disposes the enumerator on both the early return and the fall-through.
        using (var enumerator = assembly.GetTypeReferenceSet().CreateFlagEnumerator())
        {
            while (enumerator.MoveNext())
            {
                ITypeRef token = VisitorExtensions.Accept(enumerator.Current, assembly);

                // References without a resolution scope are skipped, since the match needs that
                // scope to name the owning assembly.
                if (!token.HasResolutionScope())
                    continue;

                var name = BuildFullTypeName(token, assembly);

                // The returned ResolvedType carries the name built from metadata, not typeName.
                // With ignoreCase the two can differ in casing.
                if (ArrayTypeInfo.NameEquals(name, typeName, ignoreCase))
                {
                    var result = ReflectionExtensions4.GetAssemblyName((IMetadataHandle)token.GetResolutionScope(), assembly);
                    return new ResolvedType(name, result);
                }
            }
        }

        return null;
    }

    #region Intrinsic Accessors

    /// <summary>
    /// Assumes the first constructor argument holds a Type. Indexing throws when there are no
    /// constructor arguments, and the cast throws when the value is not a Type.
    /// </summary>
    public static Type GetAttributeType(CustomAttributeData data) => (Type)data.ConstructorArguments[0].Value;

    #endregion

    #region KnownAttributeEnumerator

    /// <summary>
    /// Only type-definition tokens whose metadata flags include EntryFlags3.Serializable get an
    /// attribute. Every other token yields null.
    /// </summary>
    public static CustomAttributeData CreateDefaultAttribute(AttributedModule module, Token2 token)
    {
        if (token.GetKind() != ErrorCode.TypeDefinition)
            return null;

        TypeHandle typeToken = (TypeHandle)token;

        if ((module.GetMetadataStore().GetTypeDefinition(typeToken).GetFlags() & EntryFlags3.Serializable) == 0)
            return null;

        // Passes throwOnError as true, so a missing core type surfaces as an exception here
        // instead of a null.
        return CreateEmptyAttribute(module, true);
    }

    internal static CustomAttributeData CreateEmptyAttribute(AttributedModule module, bool throwOnError)
    {
        var attr = ((AssemblyLoaderBase)module.GetHost()).GetCoreAssembly().GetType(StringTable4.GetString(-661686037), throwOnError, false);
        if (attr == null)
            return null;

        // Uses the first constructor the type reports, with no arguments. LazyAttributeData turns
        // the null lists into empty arrays.
        return new LazyAttributeData(attr.GetConstructors()[0], null, null);
    }

    public static CustomAttributeData CreateOptionalAttribute(AttributedModule module, bool throwOnError)
    {
        var attr = ((AssemblyLoaderBase)module.GetHost()).GetCoreAssembly().GetType(StringTable4.GetString(-661686136), throwOnError, false);
        if (attr == null)
            return null;

        return new LazyAttributeData(attr.GetConstructors()[0], null, null);
    }

    #region System.Runtime.InteropServices

    /// <summary>
    /// The caller's DllImportAttribute factory is only stored in the holder here, not invoked. The
    /// argument values are produced later through holder.CreateArguments.
    /// </summary>
    public static CustomAttributeData CreateDllImportAttribute(
        AttributedModule module,
        Func<DllImportAttribute> createDllImport,
        bool throwOnError)
    {
        var holder = new DllImportHolder();
        holder.createDllImport = createDllImport;

        var reflectionContext = module.GetHost();

        // The early return comes before any holder type fields are resolved, so a missing type
        // costs only this one lookup.
        var attr = ((AssemblyLoaderBase)reflectionContext).GetCoreAssembly().GetType(StringTable4.GetString(-661686090), throwOnError, false);
        if (attr == null)
            return null;

        // stringType must be assigned before the constructor search, because IsEntryConstructor
        // compares against it.
        holder.stringType = reflectionContext.GetPrimitiveType(ArgumentKind2.String);
        holder.setLastErrorType = reflectionContext.GetPrimitiveType(ArgumentKind2.Boolean);
        holder.auxiliaryType = ((AssemblyLoaderBase)reflectionContext).GetCoreType(StringTable4.GetString(-661685890));
        holder.attributeType = ((AssemblyLoaderBase)reflectionContext).GetCoreType(StringTable4.GetString(-661686090));

        holder.entryConstructor = attr
            .GetConstructors()
            .ScalarOrDefault(holder.IsEntryConstructor);

        if (holder.entryConstructor == null)
            return null;

        // Uses the factory constructor of LazyAttributeData, so no argument lists are stored at
        // creation.
        return new LazyAttributeData(holder.entryConstructor, holder.CreateArguments);
    }

    #endregion

    #region System.ComponentModel

    public static CustomAttributeData CreateIntValueAttribute(AttributedModule module, int value, bool throwOnError)
    {
        var attr = ((AssemblyLoaderBase)module.GetHost()).GetCoreAssembly().GetType(StringTable4.GetString(-661685975), throwOnError, false);
        if (attr == null)
            return null;

        // Both the constructor match and the single typed argument use the host's Int32 primitive.
        // For value 5 the result holds one argument (Int32, 5) and no named arguments.
        var attrType = module.GetHost().GetPrimitiveType(ArgumentKind2.Int32);

        var ctor = attr
            .GetConstructors()
            .ScalarOrDefault(i =>
            {
                var parameter = i.GetParameters();
                return parameter.Length == 1 && parameter[0].ParameterType == attrType;
            });

        // No constructor satisfying the predicate means no attribute, rather than an exception.
        if (ctor == null)
            return null;

        var ctorArgs = new CustomAttributeTypedArgument[] { new CustomAttributeTypedArgument(attrType, value) };

        return new LazyAttributeData(ctor, ctorArgs, null);
    }

    #endregion

    #region System.Runtime.InteropServices

    /// <summary>
    /// Unlike the DllImport builder, this one invokes createMarshalAs right away. It does so only
    /// after a constructor taking exactly one unmanagedTypeType parameter has been found, so the
    /// factory is never called when the type or constructor is missing.
    /// </summary>
    public static CustomAttributeData CreateMarshalAsAttribute(
        AttributedModule module,
        Func<MarshalAsAttribute> createMarshalAs,
        bool throwOnError)
    {
        var reflectionContext = module.GetHost();

        Type attr = ((AssemblyLoaderBase)reflectionContext).GetCoreAssembly().GetType(StringTable4.GetString(-661685801), throwOnError, false);
        if (attr == null)
            return null;

        var unmanagedTypeType = ((AssemblyLoaderBase)reflectionContext).GetCoreType(StringTable4.GetString(-661685857));
        var shortType = reflectionContext.GetPrimitiveType(ArgumentKind2.Int16);
        var intType = reflectionContext.GetPrimitiveType(ArgumentKind2.Int32);
        var varEnumType = ((AssemblyLoaderBase)reflectionContext).GetCoreType(StringTable4.GetString(-661685684));
        var typeType = reflectionContext.GetPrimitiveType(ArgumentKind2.Type);
        var stringType = reflectionContext.GetPrimitiveType(ArgumentKind2.String);

        var ctor = attr
            .GetConstructors()
            .ScalarOrDefault(i =>
            {
                var parameter = i.GetParameters();

                return
                    parameter.Length == 1 && parameter[0].ParameterType == unmanagedTypeType;
            });

        if (ctor == null)
            return null;

        var attrValue = createMarshalAs();
        // The enum value is cast to int and typed as unmanagedTypeType, giving a typed argument in
        // enum form with an integral payload.
        var ctorArgs = new CustomAttributeTypedArgument[]
            {
                new CustomAttributeTypedArgument(unmanagedTypeType, (int)attrValue.Value)
            };

        var namedArgs = new List<CustomAttributeNamedArgument>();

        // These five named arguments are always present, even when their values are defaults. The
        // four reference-typed ones below are added only when non-null, so the list holds five to
        // nine entries.
        namedArgs.AddRange(new CustomAttributeNamedArgument[]
        {
            ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685633), unmanagedTypeType, (int)attrValue.ArraySubType),
            ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685748), intType, attrValue.IidParameterIndex),
            ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685740), varEnumType, (int)attrValue.SafeArraySubType),
            ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685699), intType, attrValue.SizeConst),
            ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685555), shortType, attrValue.SizeParamIndex)
        });

        // A null check is applied to each optional named argument, so absent reference values are
        // omitted instead of being recorded as null.
        if (attrValue.SafeArrayUserDefinedSubType != null)
            namedArgs.Add(ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685552), typeType, attrValue.SafeArrayUserDefinedSubType));

        if (attrValue.MarshalType != null)
            namedArgs.Add(ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685514), stringType, attrValue.MarshalType));

        if (attrValue.MarshalTypeRef != null)
            namedArgs.Add(ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685628), typeType, attrValue.MarshalTypeRef));

        if (attrValue.MarshalCookie != null)
            namedArgs.Add(ReflectionExtensions3.CreateNamedArgument(attr, StringTable4.GetString(-661685585), stringType, attrValue.MarshalCookie));

        return new LazyAttributeData(ctor, ctorArgs, namedArgs);
    }

    #endregion

    /// <summary>
    /// CreateNoArgAttribute, CreateSimpleAttribute, CreateMarkerAttribute and CreateFlagAttribute
    /// differ only in the StringTable4 name they resolve. Each one wraps the first reported
    /// constructor with empty argument lists.
    /// </summary>
    public static CustomAttributeData CreateNoArgAttribute(AttributedModule module, bool throwOnError)
    {
        var attr = ((AssemblyLoaderBase)module.GetHost()).GetCoreAssembly().GetType(StringTable4.GetString(-662403222), throwOnError, false);
        if (attr == null)
            return null;

        return new LazyAttributeData(attr.GetConstructors()[0], null, null);
    }

    public static CustomAttributeData CreateSimpleAttribute(AttributedModule module, bool throwOnError)
    {
        var attr = ((AssemblyLoaderBase)module.GetHost()).GetCoreAssembly().GetType(StringTable4.GetString(-661685581), throwOnError, false);
        if (attr == null)
            return null;

        return new LazyAttributeData(attr.GetConstructors()[0], null, null);
    }

    public static CustomAttributeData CreateMarkerAttribute(AttributedModule module, bool throwOnError)
    {
        var attr = ((AssemblyLoaderBase)module.GetHost()).GetCoreAssembly().GetType(StringTable4.GetString(-661685406), throwOnError, false);
        if (attr == null)
            return null;

        return new LazyAttributeData(attr.GetConstructors()[0], null, null);
    }

    public static CustomAttributeData CreateFlagAttribute(AttributedModule module, bool throwOnError)
    {
        var attr = ((AssemblyLoaderBase)module.GetHost()).GetCoreAssembly().GetType(StringTable4.GetString(-661685488), throwOnError, false);
        if (attr == null)
            return null;

        return new LazyAttributeData(attr.GetConstructors()[0], null, null);
    }

    #endregion

    #region Helper Types

    /// <summary>
    /// Pairs a constructor-argument list with a named-argument list, so a single
    /// Func&lt;AttributeArguments&gt; can hand both to LazyAttributeData at once.
    /// </summary>
    [Marker]
    readonly struct AttributeArguments
    {
        public AttributeArguments(
            IList<CustomAttributeTypedArgument> constructorArguments,
            IList<CustomAttributeNamedArgument> namedArguments)
        {
            this.constructorArguments = constructorArguments;
            this.namedArguments = namedArguments;
        }

        readonly IList<CustomAttributeTypedArgument> constructorArguments;
        readonly IList<CustomAttributeNamedArgument> namedArguments;
    }

    sealed partial class DllImportHolder
    {
        /// <summary>
        /// State shared between CreateDllImportAttribute, which fills these fields, and the
        /// holder's own methods, which read them during the constructor search and argument
        /// creation.
        /// </summary>
        public Type stringType;
        public ConstructorInfo entryConstructor;
        public Func<DllImportAttribute> createDllImport;
        public Type auxiliaryType;
        public Type attributeType;
        public Type setLastErrorType;

        /// <summary>
        /// Matches a constructor with exactly one parameter of the host's string type. A null
        /// stringType would match nothing unless a parameter type also compared equal to null.
        /// </summary>
        public bool IsEntryConstructor(ConstructorInfo constructor)
        {
            var param = constructor.GetParameters();
            return param.Length == 1 && param[0].ParameterType == stringType;
        }
    }

    #endregion

    sealed partial class LazyAttributeData
            : CustomAttributeData
    {
        /// <summary>
        /// The deferred form: it stores only the factory and leaves both argument caches
        /// unassigned.
        /// </summary>
        public LazyAttributeData(
            ConstructorInfo ctor,
            Func<AttributeArguments> argumentsFactory)
        {
            constructor = ctor;
            this.argumentsFactory = argumentsFactory;
        }

        /// <summary>
        /// The eager form: null lists become empty arrays, so the caches are never null after this
        /// constructor.
        /// </summary>
        public LazyAttributeData(
            ConstructorInfo ctor,
            IList<CustomAttributeTypedArgument> constructorArguments = null,
            IList<CustomAttributeNamedArgument> namedArguments = null)
        {
            constructor = ctor;
            typedArgsCache = constructorArguments ?? Array.Empty<CustomAttributeTypedArgument>();
            namedArgsCache = namedArguments ?? Array.Empty<CustomAttributeNamedArgument>();
        }

        readonly ConstructorInfo constructor;

        /// <summary>
        /// Initializes CustomAttributeData with lazily instantiated constructor arguments.
        /// </summary>
        readonly Func<AttributeArguments> argumentsFactory;

        /// <summary>
        /// Marked volatile so that a list written by one thread is seen as fully assigned by others
        /// reading the property.
        /// </summary>
        volatile IList<CustomAttributeTypedArgument> typedArgsCache;

        /// <summary>
        /// The backing field for <see cref="NamedArguments"/> property. Used internally.
        /// </summary>
        volatile IList<CustomAttributeNamedArgument> namedArgsCache;

        /// <summary>
        /// Both argument properties go through ReflectionExtensions3.ToReadOnlyNamedArguments on
        /// each access. The typed-argument list uses it as well, despite the name.
        /// </summary>
        public sealed override IList<CustomAttributeTypedArgument> ConstructorArguments => ReflectionExtensions3.ToReadOnlyNamedArguments(ResolveConstructorArguments());
        public sealed override IList<CustomAttributeNamedArgument> NamedArguments => ReflectionExtensions3.ToReadOnlyNamedArguments(ResolveNamedArguments());
        public sealed override ConstructorInfo Constructor => constructor;
    }
}
