/*
 * Implements MethodInfo over metadata rows read through an AttributedModule, filling in the
 * signature, declaring type and generic state only when a member first needs them. Construction
 * stores the module, address and definition row and reads the attribute bits at once. EnsureLoaded
 * later resolves the declaring type through ResolveSignature, collects the method's generic
 * parameters through GetParameterTypes, decodes the signature against that GenericArgumentSet and
 * finally sets m_Resolved, which most getters check first. Parameter lists, the base definition,
 * the method body and override sets are cached in fields after their first computation.
 * Instantiation and definition lookups go back through the module's member resolver rather than
 * changing this instance, and invocation, handles and custom attributes throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Talrono.FX;

/// <summary>
/// Represents a method defined on a type.
/// </summary>
internal sealed class LazyMethodInfo : MethodInfo
{
    #region Construction

    /// <summary>
    /// Copy constructor that carries over the loaded state, including m_Resolved and the decoded
    /// signature, so the copy does not decode again. The parameter cache, base definition, override
    /// set and reflected-member owner are not copied and start empty on the new instance.
    /// </summary>
    public LazyMethodInfo(LazyMethodInfo caller)
    {
        m_Address = caller.GetMethodToken();
        m_Module = caller.m_Module;
        m_DeclHost = caller.m_DeclHost;
        m_DeclaringType = caller.m_DeclaringType;
        m_Signature = caller.m_Signature;
        m_Name = caller.m_Name;
        m_Attributes = caller.m_Attributes;
        m_ReturnParameter = caller.m_ReturnParameter;
        m_MethodBody = caller.m_MethodBody;
        m_GenericMethodAggregate = caller.m_GenericMethodAggregate;
        m_GenericMethodArguments = caller.m_GenericMethodArguments;
        m_GenericMethodParameters = caller.m_GenericMethodParameters;
        m_GenericMethodState = caller.m_GenericMethodState;
        m_Resolved = caller.m_Resolved;
        m_ReflectedType = caller.m_ReflectedType;
    }

    /// <summary>
    /// Reads the definition row at the given address from the module's metadata store. When no
    /// declaring-type handle is passed, it is taken from that row via GetSlot. Attributes are
    /// decoded here, so the Attributes property never triggers loading.
    /// </summary>
    public LazyMethodInfo(
        AttributedModule theModule,
        Address theAddress,
        TypeHandle? theGenericMethodAggregate,
        Type reflectedType,
        Type[] genericMethodArguments,
        Type[] genericMethodParameters)
    {
        m_Module = theModule;
        m_Address = theAddress;
        var ana = VisitorExtensions.AcceptCount(theAddress, theModule.GetMetadataStore());
        m_DeclHost = ana;
        m_GenericMethodAggregate = theGenericMethodAggregate ?? ana.GetSlot();
        m_ReflectedType = reflectedType;
        m_GenericMethodArguments = genericMethodArguments;
        m_GenericMethodParameters = genericMethodParameters;
        m_Attributes = (MethodAttributes)m_DeclHost.ToFormat();
    }

    /// <summary>
    /// A null generic state becomes two empty arrays. Otherwise the set's type arguments and method
    /// arguments are passed on separately to the resolver, together with the same module and
    /// address.
    /// </summary>
    internal static MethodBase CreateMethod(AttributedModule theModule, Address theMethodCarrier, TypeHandle? theGenericMethodAggregate, Type theReflectedType, GenericArgumentSet theGenericMethodState)
    {
        Type[] genericMethodArguments = Type.EmptyTypes;
        Type[] genericMethodParameters = Type.EmptyTypes;
        if (theGenericMethodState != null)
        {
            genericMethodArguments = theGenericMethodState.GetTypeArguments();
            genericMethodParameters = theGenericMethodState.GetMethodArguments();
        }

        return theModule.GetMemberResolver().ResolveMethod(
            theModule,
            theMethodCarrier,
            theGenericMethodAggregate,
            theReflectedType,
            genericMethodArguments,
            genericMethodParameters);
    }

    /// <summary>
    /// Reads the name from the definition row on first use; a null or empty m_Name counts as not
    /// yet read.
    /// </summary>
    void EnsureName()
    {
        if (String.IsNullOrEmpty(m_Name))
            m_Name = VisitorExtensions.AcceptName(m_DeclHost.ToOperand(), m_Module.GetMetadataStore());
    }

    /// <summary>
    /// With a declaring-type handle, the type arguments come from ResolveSignature. With a nil
    /// handle the declaring type stays null and m_GenericMethodArguments serve as the type
    /// arguments. The signature blob is then decoded against the combined set, so type and method
    /// generic variables in it map to these arrays. m_Resolved is set only after every field has
    /// been assigned.
    /// </summary>
    void EnsureLoaded()
    {
        Type fooDeclaringType = null;

        Type[] fooParameters;
        if (!m_GenericMethodAggregate.IsNil())
            ResolveSignature(out fooDeclaringType, out fooParameters);
        else
            fooParameters = m_GenericMethodArguments;

        Type[] fooRealMethodParams = GetParameterTypes();

        var forkGenericState = new GenericArgumentSet(fooParameters, fooRealMethodParams);

        var forkSignature = SignatureDecoder.ReadMethodSignature(
            VisitorExtensions.Accept(m_DeclHost.ToReference(), m_Module.GetMetadataStore()),
            m_Module,
            forkGenericState);
        m_Signature = forkSignature;

        m_DeclaringType = fooDeclaringType;
        m_GenericMethodState = forkGenericState;
        m_Resolved = true;
    }

    /// <summary>
    /// Resolves the declaring-type handle. If that type is generic and no type arguments were
    /// supplied, the type's own generic arguments are used instead. The handle is then resolved
    /// again with the argument set, giving the declaring type instantiated to match. For example,
    /// an open generic type with one parameter and no supplied arguments yields a set holding that
    /// open parameter, so the declaring type stays open.
    /// </summary>
    void ResolveSignature(out Type declaringType, out Type[] genericArguments)
    {
        var fooDeclaringType = m_Module.ResolveType(m_GenericMethodAggregate);

        var fooGenericMethodState = new GenericArgumentSet(m_GenericMethodArguments, m_GenericMethodParameters);
        if (fooDeclaringType.IsGenericType)
        {
            if (GenericArgumentSet.HasNoTypeArguments(fooGenericMethodState))
                fooGenericMethodState = new GenericArgumentSet(fooDeclaringType.GetGenericArguments(), m_GenericMethodParameters);
        }
        var fooDeclarationParameters = m_Module.ResolveTypeWithArguments((Token2)m_GenericMethodAggregate, fooGenericMethodState);

        declaringType = fooDeclarationParameters;
        genericArguments = fooGenericMethodState.GetTypeArguments();
    }

    /// <summary>
    /// Reads the method's generic-parameter rows. With no supplied method arguments, each row is
    /// resolved to a generic-parameter Type in row order. With supplied ones, the counts must
    /// match: two rows and [int] throws ArgumentException, while [int, string] is returned
    /// unchanged. With zero rows the result is Type.EmptyTypes, even when arguments were supplied.
    /// </summary>
    Type[] GetParameterTypes()
    {
        Type[] fooGenericParameters = null;

        var fooParameterListHost = m_DeclHost.GetFetchResult();
        var fooParameterList = fooParameterListHost.Count;
        if (fooParameterList > 0)
        {
            if (m_GenericMethodParameters == null || m_GenericMethodParameters.Length == 0)
            {
                fooGenericParameters = new Type[fooParameterList];
                var fooTypeIndex = 0;
                using (var fooEnumerator = fooParameterListHost.CreateEnumerator())
                {
                    while (fooEnumerator.MoveNext())
                    {
                        fooGenericParameters[fooTypeIndex] = m_Module.GetMemberResolver().ResolveGenericParameter(m_Module, fooEnumerator.Current);
                        ++fooTypeIndex;
                    }
                }
            }
            else
            {
                if (fooParameterListHost.Count != m_GenericMethodParameters.Length)
                {
                    throw new ArgumentException(ErrorMessages.InvalidGenericArgumentCount());
                }

                fooGenericParameters = m_GenericMethodParameters;
            }
        }

        if (fooGenericParameters != null)
            return fooGenericParameters;
        else
            return Type.EmptyTypes;
    }

    #endregion

    #region Metadata

    /// <summary>
    /// Converts the stored address to an integer token. IsGenericMethodDefinition,
    /// MakeGenericMethod and GetGenericMethodDefinition turn it back into an address with
    /// MetadataTokenConverter.ToAddress.
    /// </summary>
    public override int MetadataToken =>
        VisitorExtensions.Resolve(GetMethodToken());

    public Address GetMethodToken() =>
        m_Address;

    public OperandReader GetMethodDefinition() =>
        m_DeclHost;

    internal AttributedModule GetContext() =>
        m_Module;

    public override Module Module => m_Module;

    public override Type ReturnType
    {
        get
        {
            if (!m_Resolved)
            {
                EnsureLoaded();
            }
            return m_Signature.GetReturnValue().GetValueType();
        }
    }

    #endregion

    #region Equality

    /// <summary>
    /// Compares the token and module, then DeclaringType and ReflectedType, which loads both sides,
    /// and then whether each side is generic. Non-generic methods are equal on those checks alone.
    /// Generic ones must also share the definition row and have pairwise-equal method type
    /// arguments.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is LazyMethodInfo that))
            return false;

        if (!GetMethodToken().Equals(that.GetMethodToken()))
            return false;

        if (!m_Module.Equals(that.m_Module))
            return false;

        if (!Equals(DeclaringType, that.DeclaringType))
            return false;

        if (!Equals(ReflectedType, that.ReflectedType))
            return false;

        if (IsGenericMethod != that.IsGenericMethod)
            return false;

        if (!IsGenericMethod)
            return true;

        if (!m_DeclHost.Equals(that.m_DeclHost))
            return false;

        var fooTheseTypes = GetGenericArguments();
        var fooThoseTypes = that.GetGenericArguments();
        var fooThoseCount = fooThoseTypes.Length;
        if (fooTheseTypes.Length != fooThoseCount)
            return false;

        for (var fooTypeIndex = 0; fooTypeIndex < fooThoseCount; fooTypeIndex++)
            if (!fooTheseTypes[fooTypeIndex].Equals(fooThoseTypes[fooTypeIndex]))
                return false;

        return true;
    }

    #endregion

    #region Hashing

    /// <summary>
    /// Reading ReflectedType may load the declaring type when no reflected type was given.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(m_Module, m_DeclHost, ReflectedType);

    #endregion

    #region String Conversion

    public override string ToString() =>
        FormatSignature(this);

    /// <summary>
    /// Produces "&lt;return&gt; &lt;name&gt;[&lt;generic args&gt;](&lt;parameters&gt;)", with the
    /// bracket part present only for generic methods. The string is taken before the rented builder
    /// goes back to the pool.
    /// </summary>
    internal static string FormatSignature(MethodInfo thisRuntimeMethod)
    {
        var theBuilder = StringBuilderPool.RentBuilder();

        RuntimeTypeProxy.AppendTypeName(thisRuntimeMethod.ReturnType, theBuilder);
        theBuilder.Append(' ');

        AppendSignature(thisRuntimeMethod, theBuilder);

        var forkResult = theBuilder.ToString();

        StringBuilderPool.ReturnBuilder(ref theBuilder);

        return forkResult;
    }

    static void AppendSignature(MethodInfo thisRuntimeMethod, StringBuilder theBuilder)
    {
        theBuilder.Append(thisRuntimeMethod.Name);

        // The separator starts empty, so nothing is written before the first argument; after each
        // argument it is set from the string table.
        string fooConnection = String.Empty;
        if (thisRuntimeMethod.IsGenericMethod)
        {
            theBuilder.Append('[');
            foreach (Type arg in thisRuntimeMethod.GetGenericArguments())
            {
                theBuilder.Append(fooConnection);
                RuntimeTypeProxy.AppendTypeName(arg, theBuilder);
                fooConnection = StringTable4.GetString(-662467079);
            }
            theBuilder.Append(']');
        }
        theBuilder.Append('(');
        AppendParameters(theBuilder, thisRuntimeMethod.GetParameters(), thisRuntimeMethod.CallingConvention);
        theBuilder.Append(')');
    }

    /// <summary>
    /// Extracts each ParameterInfo's ParameterType so that the same formatting serves plain type
    /// lists.
    /// </summary>
    static void AppendParameters(StringBuilder p, ParameterInfo[] baking, CallingConventions theCallingConvention)
    {
        var theList = new Type[baking.Length];
        for (int fooCounter = 0; fooCounter < baking.Length; ++fooCounter)
        {
            theList[fooCounter] = baking[fooCounter].ParameterType;
        }

        AppendParameterTypes(p, theList, theCallingConvention);
    }

    static void AppendParameterTypes(StringBuilder p, Type[] theList, CallingConventions theCallingConvention)
    {
        string fooConnection = String.Empty;

        for (int i = 0; i < theList.Length; i++)
        {
            var theType = theList[i];
            p.Append(fooConnection);

            var theTypeWhichMustBeUncomplicated = theType;
            var fooBuilder = p;
            RuntimeTypeProxy.AppendTypeName(theTypeWhichMustBeUncomplicated, fooBuilder);
            // For a by-ref type, the last character written by AppendTypeName is removed and a
            // string-table text is appended in its place.
            if (theType.IsByRef)
            {
                p.Length--;
                p.Append(StringTable4.GetString(-661715931));
            }

            fooConnection = StringTable4.GetString(-662455253);
        }

        // VarArgs adds one more entry after the current separator. With no parameters the
        // separator is still empty, so that entry stands alone inside the parentheses.
        if ((theCallingConvention & CallingConventions.VarArgs) == CallingConventions.VarArgs)
        {
            p.Append(fooConnection);
            p.Append(StringTable4.GetString(-662219908));
        }
    }
    #endregion

    #region Reflected Type

    /// <summary>
    /// May be null after loading when the method had no declaring-type handle.
    /// </summary>
    public override Type DeclaringType
    {
        get
        {
            if (!m_Resolved)
            {
                EnsureLoaded();
            }
            return m_DeclaringType;
        }
    }

    public override string Name
    {
        get
        {
            EnsureName();
            return m_Name;
        }
    }

    public override object[] GetCustomAttributes(bool inherit)
    {
        throw ExceptionFactory2.CustomAttributesNotSupported();
    }

    public override object[] GetCustomAttributes(Type attributeType, bool inherit)
    {
        throw ExceptionFactory2.CustomAttributesNotSupported();
    }

    public override bool IsDefined(Type attributeType, bool inherit)
    {
        throw ExceptionFactory2.CustomAttributesNotSupported();
    }

    /// <summary>
    /// Falls back to DeclaringType, which can trigger loading, when no reflected type was given.
    /// </summary>
    public override Type ReflectedType
    {
        get
        {
            var fooReflectedType = m_ReflectedType;
            if (fooReflectedType == null)
                fooReflectedType = DeclaringType;

            return fooReflectedType;
        }
    }

    #endregion

    #region Generic Method

    public override ParameterInfo[] GetParameters() =>
        GetParameterInfos();

    /// <summary>
    /// Builds the array once and returns that same cached array on later calls.
    /// </summary>
    public ParameterInfo[] GetParameterInfos()
    {
        var theParameters = parameters;
        if (theParameters == null)
        {
            var fooParameters = BuildParameters();
            parameters = fooParameters;
            theParameters = fooParameters;
        }

        return theParameters;
    }

    /// <summary>
    /// Argument types come from the decoded signature. Parameter rows are then walked: sequence 0
    /// is the return parameter and sequence k ≥ 1 fills slot k-1. For example, with two arguments
    /// and rows only for sequences 0 and 2, the return parameter and slot 1 come from rows, while
    /// slot 0 is synthesized by the type loader at position 0.
    /// </summary>
    ParameterInfo[] BuildParameters()
    {
        if (!m_Resolved)
            EnsureLoaded();

        var paramLength = m_Signature.GetArguments().Length;
        var theAnswer = new ParameterInfo[paramLength];
        ParameterInfo retParam = null;

        var theTypeList = new Type[paramLength];
        for (var idx = 0; idx < paramLength; idx++)
            theTypeList[idx] = m_Signature.GetArguments()[idx].GetValueType();

        var fooParameterListHost = m_DeclHost.GetCursor();
        var fooExecutingScope = m_Module.GetMetadataStore();
        using (var fooEnumerator = fooParameterListHost.CreateEnumerator())
        {
            while (fooEnumerator.MoveNext())
            {
                var pair = fooEnumerator.Current;
                var thisParamIndex = VisitorExtensions.Accept(pair, fooExecutingScope).GetSequence();
                if (thisParamIndex == 0)
                    retParam = new ExtendedParameterInfo(m_Module, pair, GetReflectedMember(), ReturnType, m_Signature.GetReturnValue().GetAttributes());
                else
                {
                    var idx = thisParamIndex - 1;
                    theAnswer[idx] = new ExtendedParameterInfo(
                        m_Module,
                        pair,
                        GetReflectedMember(),
                        theTypeList[idx],
                        m_Signature.GetArguments()[idx].GetAttributes()
                        );
                }
            }
        }
        // m_ReturnParameter is set only when the method has at least one parameter row. A missing
        // return row is synthesized at position -1.
        if (fooParameterListHost.Count > 0)
        {
            if (retParam == null)
                retParam = GetContext().GetTypeLoader().CreateParameter(
                    GetReflectedMember(),
                    ReturnType,
                    -1);
            m_ReturnParameter = retParam;
        }

        for (var idx = 0; idx < paramLength; idx++)
            if (theAnswer[idx] == null)
                theAnswer[idx] = GetContext().GetTypeLoader().CreateParameter(
                    GetReflectedMember(),
                    theTypeList[idx],
                    idx);

        return theAnswer;
    }

    /// <summary>
    /// Calls GetParameters to fill m_ReturnParameter. When the method has no parameter rows it
    /// stays null, and a new synthetic return parameter is created on every access.
    /// </summary>
    public override ParameterInfo ReturnParameter
    {
        get
        {
            if (m_ReturnParameter == null)
                GetParameters();

            if (m_ReturnParameter == null)
                return GetContext().GetTypeLoader().CreateParameter(
                    GetReflectedMember(),
                    ReturnType,
                    -1);

            return m_ReturnParameter;
        }
    }

    #endregion

    #region Method Access

    public override MethodAttributes Attributes => m_Attributes;

    /// <summary>
    /// Converts the flags of the decoded signature, loading it first if needed.
    /// </summary>
    public override CallingConventions CallingConvention
    {
        get
        {
            if (!m_Resolved)
            {
                EnsureLoaded();
            }
            return SignatureDecoder.ToCallingConventions(m_Signature.GetFlags());
        }
    }

    #endregion

    #region Method Invocation

    public override MemberTypes MemberType => MemberTypes.Method;

    #endregion

    #region Generic Method

    /// <summary>
    /// Returns false unless the signature carries the generic flag, and true when the generic state
    /// holds no method arguments. Otherwise it resolves this method again by token with no generic
    /// context and requires every method argument to be a generic parameter declared by that
    /// method. For example, T instantiated to int fails the IsGenericParameter test, so the result
    /// is false.
    /// </summary>
    public override bool IsGenericMethodDefinition
    {
        get
        {
            if (!m_Resolved)
            {
                EnsureLoaded();
            }
            if ((m_Signature.GetFlags() & CallConvFlags.Generic) == 0)
                return false;

            if (GenericArgumentSet.HasNoMethodArguments(m_GenericMethodState))
                return true;
            var fooSelfMethodBase = GetContext().GetMemberResolver().ResolveMethod(GetContext(), MetadataTokenConverter.ToAddress(MetadataToken), m_GenericMethodAggregate, null, null, null) as MethodInfo;
            var fooGenericParameters = m_GenericMethodState.GetMethodArguments();

            for (int i = 0; i < fooGenericParameters.Length; i++)
            {
                var fooType = fooGenericParameters[i];

                if (!fooType.IsGenericParameter)
                    return false;

                if (!fooSelfMethodBase.Equals(fooType.DeclaringMethod))
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// True for both generic definitions and their instantiations, since only the presence of
    /// method arguments is checked.
    /// </summary>
    public override bool IsGenericMethod
    {
        get
        {
            if (!m_Resolved)
            {
                EnsureLoaded();
            }
            return !GenericArgumentSet.HasNoMethodArguments(m_GenericMethodState);
        }
    }

    /// <summary>
    /// Keeps the declaring type's arguments, pairs them with the supplied method arguments, and
    /// resolves the same token through CreateMethod with no reflected type. Nothing here compares
    /// typeArguments.Length with the definition's parameter count.
    /// </summary>
    public override MethodInfo MakeGenericMethod(params Type[] typeArguments)
    {
        if (!IsGenericMethodDefinition)
            throw new InvalidOperationException();

        var theGenericArguments = m_GenericMethodState.GetTypeArguments();
        var theCow = typeArguments;

        var forkChickens = new GenericArgumentSet(theGenericArguments, theCow);

        var theSomethingWithMethodBase = (MethodInfo)CreateMethod(
                m_Module,
                MetadataTokenConverter.ToAddress(MetadataToken),
                m_GenericMethodAggregate,
                null,
                forkChickens
                );

        return theSomethingWithMethodBase;
    }

    #endregion

    #region Generic Parameters

    /// <summary>
    /// Returns a copy, so callers cannot change the cached generic state.
    /// </summary>
    public override Type[] GetGenericArguments()
    {
        if (!m_Resolved)
            EnsureLoaded();

        return (Type[])m_GenericMethodState.GetMethodArguments().Clone();
    }

    /// <summary>
    /// Returns this when it is already a definition. Otherwise it resolves by token with the
    /// declaring type's arguments and null method parameters, so the resolver builds the open
    /// method.
    /// </summary>
    public override MethodInfo GetGenericMethodDefinition()
    {
        if (!IsGenericMethod)
            throw new InvalidOperationException();

        return (IsGenericMethodDefinition) ? this : GetContext().GetMemberResolver().ResolveMethod(
            GetContext(),
            MetadataTokenConverter.ToAddress(MetadataToken),
            m_GenericMethodAggregate,
            null,
            m_GenericMethodState.GetTypeArguments(),
            null) as MethodInfo;
    }

    /// <summary>
    /// True if the declaring type or any method type argument still contains open generic
    /// parameters.
    /// </summary>
    public override bool ContainsGenericParameters
    {
        get
        {
            if (DeclaringType.ContainsGenericParameters)
                return true;

            foreach (Type theType in GetGenericArguments())
            {
                if (theType.ContainsGenericParameters)
                    return true;
            }
            return false;
        }
    }

    #endregion

    #region Misc

    /// <summary>
    /// Read once through MethodBodyReader and cached.
    /// </summary>
    public override MethodBody GetMethodBody() =>
        m_MethodBody ??= MethodBodyReader.Read(this);

    /// <summary>
    /// Implementation flags come from the modifier bits of the definition row, not from the
    /// attributes.
    /// </summary>
    public override MethodImplAttributes GetMethodImplementationFlags() =>
        (MethodImplAttributes)m_DeclHost.ToModifiers();

    public override RuntimeMethodHandle MethodHandle =>
        throw ExceptionFactory2.MethodHandleNotSupported();

    public override object Invoke(object target, BindingFlags invokeAttr, Binder binder, object[] parameters, CultureInfo culture) =>
        throw ExceptionFactory2.InvokeNotSupported();

    #endregion

    #region Base Definition

    /// <summary>
    /// Non-virtual, static, interface and declaring-type-less methods are their own base, and so
    /// are methods whose vtable layout bits mark a new slot. For other methods the search result is
    /// cached in baseDefinition.
    /// </summary>
    public override MethodInfo GetBaseDefinition()
    {
        if (!this.IsVirtual ||
            this.IsStatic ||
            DeclaringType == null ||
            DeclaringType.IsInterface ||
            (Attributes & MethodAttributes.VtableLayoutMask) == MethodAttributes.VtableLayoutMask)
        {
            return this;
        }

        if (baseDefinition == null)
            baseDefinition = FindBaseDefinition();

        return baseDefinition;
    }

    /// <summary>
    /// Searches the base type by name, generic parameter count, all instance visibilities, calling
    /// convention, parameter types and return type. A match recurses through its own
    /// GetBaseDefinition, so the walk ends at the topmost declaration. A null base type or no match
    /// gives this.
    /// </summary>
    private MethodInfo FindBaseDefinition()
    {
        var type = (RuntimeTypeProxy)DeclaringType.BaseType;
        if (type == null)
            return this;

        Type[] parameterTypes = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(GetParameterInfos(), p => p.ParameterType));

        BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        int genericParameterCount = IsGenericMethod ? GetGenericArguments().Length : 0;

        var baseDefinition = type.FindMethod(
            this.Name,
            genericParameterCount,
            bindingFlags,
            null,
            this.CallingConvention,
            parameterTypes,
            null,
            this.ReturnType);

        if (baseDefinition == null)
            return this;

        return baseDefinition.GetBaseDefinition();
    }
    #endregion

    #region Custom Attributes

    public override ICustomAttributeProvider ReturnTypeCustomAttributes =>
        throw new NotSupportedException();

    public override IList<CustomAttributeData> GetCustomAttributesData() =>
        throw ExceptionFactory2.CustomAttributesNotSupported();

    #endregion

    #region Underlying Attribute

    /// <summary>
    /// Builds a DllImportAttribute from the method's import mapping. The constructor argument is
    /// the import scope's name and EntryPoint is the import name. An unrecognised char-set value
    /// becomes CharSet.None, while an unrecognised calling-convention value throws
    /// BadImageFormatException.
    /// </summary>
    DllImportAttribute CreateDllImportAttribute()
    {
        var theCanal = m_Module.GetMetadataStore();
        var theDeclaringHost = GetMethodDefinition();
        var theHandle = theDeclaringHost.GetHandle();

        var theName = VisitorExtensions.AcceptName(VisitorExtensions.Accept(theHandle.GetImportScope(), theCanal).GetName(), theCanal);
        var theDllName = VisitorExtensions.AcceptName(theHandle.GetImportName(), theCanal);
        var theReminder = theHandle.GetMappingFlags();

        CharSet theCharSet = (theReminder & BitField.CharSetMask) switch
        {
            BitField.CharSetAnsi => CharSet.Ansi,
            BitField.CharSetAuto => CharSet.Auto,
            BitField.CharSetUnicode => CharSet.Unicode,
            _ => CharSet.None,
        };

        CallingConvention theCallingConvention = (theReminder & BitField.CallingConventionMask) switch
        {
            BitField.CallingConventionCDecl => System.Runtime.InteropServices.CallingConvention.Cdecl,
            BitField.CallingConventionFastCall => System.Runtime.InteropServices.CallingConvention.FastCall,
            BitField.CallingConventionStdCall => System.Runtime.InteropServices.CallingConvention.StdCall,
            BitField.CallingConventionThisCall => System.Runtime.InteropServices.CallingConvention.ThisCall,
            BitField.CallingConventionWinApi => System.Runtime.InteropServices.CallingConvention.Winapi,
            _ => throw new BadImageFormatException(),
        };

        var theAnswer = new DllImportAttribute(theName)
        {
            EntryPoint = theDllName,
            ExactSpelling = (theReminder & BitField.ExactSpelling) != 0,
            CharSet = theCharSet,
            CallingConvention = theCallingConvention
        };

        var theForkList = m_DeclHost.ToModifiers();

        // PreserveSig is read from the implementation flags, while the remaining settings come
        // from the mapping flags.
        theAnswer.PreserveSig = (theForkList & ImplementationFlags.PreserveSig) != 0;
        theAnswer.SetLastError = (theReminder & BitField.SetLastError) != 0;
        // Both masked fields must equal their enabled value, so a disabled or unset field gives
        // false.
        theAnswer.BestFitMapping = (theReminder & BitField.BestFitMask) == BitField.BestFitEnabled;
        theAnswer.ThrowOnUnmappableChar = (theReminder & BitField.ThrowOnUnmappableCharMask) == BitField.ThrowOnUnmappableCharEnabled;

        return theAnswer;
    }

    #endregion

    #region Security

    public override bool IsSecurityCritical { get { return false; } }
    public override bool IsSecuritySafeCritical { get { return false; } }

    #endregion

    #region Implementation Utils

    /// <summary>
    /// Optional separates "not yet computed" from a computed null, so a null result is cached as
    /// well and the search does not run again.
    /// </summary>
    internal HashSet<MethodInfo> GetOverrides()
    {
        if (!m_DeclaringMethods.HasValue)
            m_DeclaringMethods = new Optional<HashSet<MethodInfo>>(FindOverriddenMethods());

        return m_DeclaringMethods.Value;
    }

    /// <summary>
    /// Owner passed to every ParameterInfo this instance builds. Parameters already cached keep the
    /// owner that was current when they were built.
    /// </summary>
    public MemberInfo GetReflectedMember()
    {
        return m_CarrierReflection ?? this;
    }

    public void SetReflectedMember(MemberInfo value) =>
        m_CarrierReflection = value;

    /// <summary>
    /// Scans the declaring type's method-implementation rows. For each row whose body token equals
    /// this method's token, it resolves the declaration token with the declaring type's and this
    /// method's generic arguments, which are gathered on the first match, and collects the results.
    /// It returns null rather than an empty set when the method is not virtual, has no
    /// declaring-type handle, or has no matching row.
    /// </summary>
    HashSet<MethodInfo> FindOverriddenMethods()
    {
        if (!IsVirtual)
            return null;

        if (m_GenericMethodAggregate.IsNil())
            return null;

        HashSet<MethodInfo> hs = null;

        var fooExecutingScope = m_Module.GetMetadataStore();

        var fooUniversalGenerecism = VisitorExtensions.Accept(m_GenericMethodAggregate, fooExecutingScope);
        var fooUniverseOverrides = fooUniversalGenerecism.GetMethodImpls();

        Type[] declTypeArgs = null;
        Type[] methTypeArgs = null;

        bool haveGenArgs = false;

        using (var fooEnumerator = fooUniverseOverrides.CreateEnumerator())
        {
            while (fooEnumerator.MoveNext())
            {
                var fooUniGen = VisitorExtensions.Accept(fooEnumerator.Current, fooExecutingScope);
                var fooCodeUniGen = VisitorExtensions.Resolve(fooUniGen.ResolveType());

                if (fooCodeUniGen == this.MetadataToken)
                {
                    if (!haveGenArgs)
                    {
                        declTypeArgs = DeclaringType?.GetGenericArguments();

                        if (IsGenericMethod)
                            methTypeArgs = GetGenericArguments();
                        else
                            methTypeArgs = null;

                        haveGenArgs = true;
                    }

                    var thisUniGenKid = fooUniGen.ResolveMember();

                    var fooCode = VisitorExtensions.Resolve(thisUniGenKid);

                    var declaredMethod =
                        (MethodInfo)m_Module.ResolveMethod(fooCode, declTypeArgs, methTypeArgs);

                    hs ??= new HashSet<MethodInfo>();
                    hs.Add(declaredMethod);
                }
            }
        }

        return hs;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Reader over this method's definition row, which supplies its name, flags, signature
    /// reference and parameter rows.
    /// </summary>
    readonly OperandReader m_DeclHost;
    string m_Name;
    /// <summary>
    /// These three fields are valid only once m_Resolved is true.
    /// </summary>
    Type m_DeclaringType;
    CallSignature m_Signature;
    ParameterInfo m_ReturnParameter;
    MethodBody m_MethodBody;
    MethodAttributes m_Attributes;
    readonly Type[] m_GenericMethodArguments;
    readonly Type[] m_GenericMethodParameters;
    GenericArgumentSet m_GenericMethodState;
    readonly AttributedModule m_Module;
    /// <summary>
    /// Handle of the declaring type row; a nil handle means the method has no declaring type.
    /// </summary>
    TypeHandle m_GenericMethodAggregate;
    bool m_Resolved;
    readonly Address m_Address;
    Type m_ReflectedType;
    ParameterInfo[] parameters;
    MethodInfo baseDefinition;
    Optional<HashSet<MethodInfo>> m_DeclaringMethods;
    MemberInfo m_CarrierReflection;

    #endregion
}
