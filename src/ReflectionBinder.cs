using System;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Represents an implementation of <see cref="Binder"/> which only supports the selection of methods and properties.
/// </summary>
sealed partial class ReflectionBinder : Binder
{
    static readonly MatchCache[] s_MatchCache;

    readonly IAssemblyResolver2 m_ReferenceMapper;
    readonly Type m_TokensBindingParameterTypeJunk;

    /// <summary>
    /// Creates a new instance of the <see cref="ReflectionBinder"/> class.
    /// </summary>
    internal ReflectionBinder(IAssemblyResolver2 mapper)
    {
        #pragma warning disable 219
        m_ReferenceMapper = mapper;
        #pragma warning restore 219

        // Parameters of exactly this type, taken from the mapper for ArgumentKind2.Object, accept
        // any argument type in both selection methods.
        m_TokensBindingParameterTypeJunk = mapper.GetTypeByReference(ArgumentKind2.Object);
    }

    /// <summary>
    /// Selects a method to be invoked.
    /// </summary>
    /// <param name="bindingAttr">The criteria to use for selecting a method to invoke.</param>
    /// <param name="match">A collection of the methods that can be invoked. You cannot invoke methods from this collection; it is limited to methods that match the <paramref name="bindingAttr"/> parameter.</param>
    /// <param name="args">The arguments with which the method is to be invoked. This method might change the position of the parameters based on their argument types.</param>
    /// <param name="modifiers">An array of the same length as <paramref name="args"/> with elements that represent the attributes associated with the arguments of the method that is to be invoked.</param>
    /// <param name="culture">The software preferences of a particular culture.</param>
    /// <param name="names">An array containing the names of the parameters for which <paramref name="args"/> has argument values.</param>
    /// <param name="state">When this method returns, it contains the <see cref="Binder"/> object that is used to bind fields. This parameter is passed uninitialized.</param>
    /// <returns>Never returns.</returns>
    /// <exception cref="System.InvalidOperationException">The <see cref="ReflectionBinder"/> class does not support this method.</exception>
    public override sealed MethodBase BindToMethod(BindingFlags bindingAttr,
        MethodBase[] match,
        ref object[] args,
        ParameterModifier[] modifiers,
        CultureInfo culture,
        string[] names,
        out object state)
    {
        // Only SelectMethod and SelectProperty are supported. Binding by argument values always
        // throws.
        throw new InvalidOperationException(PAL.Strings.BinderMethodBindCannotBeCalledException);
    }

    /// <summary>
    /// Selects a field for the <see cref="Type.InvokeMember"/> method to use.
    /// </summary>
    /// <param name="bindingAttr">The criteria to use for selecting a field to invoke.</param>
    /// <param name="match">A collection of fields from which to choose. You cannot invoke fields from this collection; it is limited to fields that match the <paramref name="bindingAttr"/> parameter.</param>
    /// <param name="value">The value assigned to the field, from which type information is obtained.</param>
    /// <param name="culture">The software preferences of a particular culture.</param>
    /// <returns>Never returns.</returns>
    /// <exception cref="System.InvalidOperationException">The <see cref="ReflectionBinder"/> class does not support this method.</exception>
    public override sealed FieldInfo BindToField(BindingFlags bindingAttr, FieldInfo[] match, object value, CultureInfo culture)
    {
        throw new InvalidOperationException(PAL.Strings.BinderMethodBindCannotBeCalledException);
    }

    /// <summary>
    /// Selects a method to invoke from a set of methods, overload resolution including matching based on parameter and argument types.
    /// </summary>
    /// <param name="bindingAttr">The criteria to use for selecting a method to invoke.</param>
    /// <param name="match">A collection of methods that can be invoked. You cannot invoke methods from this collection; it is limited to methods that match the <paramref name="bindingAttr"/> parameter.</param>
    /// <param name="types">The parameter types of the method that is to be invoked.</param>
    /// <param name="modifiers">An array of the same length as <paramref name="types"/> with elements that represent the attributes associated with the arguments of the method that is to be invoked.</param>
    /// <returns>The method to be invoked, or <c>null</c> (a null reference/<c>Nothing</c> in Visual Basic) if the match cannot be made.</returns>
    /// <exception cref="System.ArgumentException"><paramref name="match"/> is <see langword="null"/> or an empty array or any type in <paramref name="types"/> cannot be resolved.</exception>
    public override sealed MethodBase SelectMethod(BindingFlags bindingAttr, MethodBase[] match, Type[] types, ParameterModifier[] modifiers)
    {
        // Resolve the underlying system types.
        var originalTypes = new Type[types.Length];
        // types and each of its elements must be non-null. Each type is replaced by its
        // UnderlyingSystemType, and one that fails IsRuntimeType rejects the call before match is
        // even checked.
        for (int i = 0; i < types.Length; ++i)
        {
            originalTypes[i] = types[i].UnderlyingSystemType;
            if (!IsRuntimeType(originalTypes[i]))
                throw new ArgumentException(PAL.Strings.NullBinderNonResolvableParameterTypeException, nameof(types));
        }
        types = originalTypes;

        if (match == null || match.Length == 0)
            throw new ArgumentException(PAL.Strings.NullBinderEmptyMethodListException, nameof(match));

        // Matches are compacted in place, so the caller's array is cloned and stays untouched.
        var candidates = (MethodBase[])match.Clone();

        // length counts accepted candidates packed at the front. Since length never exceeds i, an
        // unvisited entry is never overwritten.
        int length = 0;

        for (int i = 0; i < candidates.Length; ++i)
        {
            var parameters = ReflectionExtensions.GetParameterInfos(candidates[i]);

            // Only an exact parameter count qualifies. Optional and params parameters get no
            // special handling.
            if (parameters.Count == types.Length)
            {
                int j;

                for (j = 0; j < types.Length; j++)
                {
                    // A parameter accepts its argument if any test passes, in this order:
                    // IsParameterOfType, the any-type parameter, primitive conversion, or
                    // assignability.
                    if (SignatureDecoder.IsParameterOfType(types[j], parameters[j]))
                        continue;
                    var parameterType = parameters[j].ParameterType;
                    if (parameterType == m_TokensBindingParameterTypeJunk)
                        continue;
                    var sourceType = types[j];

                    // Primitive parameters ignore assignability and depend only on
                    // CanChangePrimitive from the argument's type.
                    if (parameterType.IsPrimitive)
                    {
                        if (!IsRuntimeType(sourceType.UnderlyingSystemType))
                            break;
                        if (!CanChangePrimitive(sourceType.UnderlyingSystemType, parameterType.UnderlyingSystemType))
                            break;
                    }
                    else
                    {
                        if (!parameterType.IsAssignableFrom(sourceType))
                            break;
                    }
                }

                // j reaches the count only when no parameter broke out of the loop.
                if (j == types.Length)
                    candidates[length++] = candidates[i];
            }
        }

        if (length == 0)
            return null;

        if (length == 1)
            return candidates[0];

        // A single pass keeps a current best. A result of 0 marks a tie, 2 makes candidate i the
        // best and clears the tie, and anything else keeps the best.
        int currentMin = 0;
        bool ambiguous = false;

        // This is identity order, because arguments are never reordered here and
        // ReorderArgumentArray always throws.
        int[] paramOrder = new int[types.Length];

        for (int i = 0; i < types.Length; ++i)
            paramOrder[i] = i;

        // Example: with candidates A, B and C, a tie between A and B sets ambiguous. If C then
        // beats A, C is returned without being compared against B.
        for (int i = 1; i < length; ++i)
        {
            int newMin = FindMostDerivedNewSlotMeth(candidates[currentMin], paramOrder, null, candidates[i], paramOrder, null, types, null);

            if (newMin == 0)
                ambiguous = true;
            else if (newMin == 2)
            {
                currentMin = i;
                ambiguous = false;
            }
        }

        // A tie that no later candidate resolved throws rather than returning an arbitrary method.
        if (ambiguous)
            throw new AmbiguousMatchException(PAL.Strings.AmbiguousMatchException);

        return candidates[currentMin];
    }

    /// <summary>
    /// Selects a property to be invoked.
    /// </summary>
    /// <param name="bindingAttr">The criteria to use for selecting a method to invoke.</param>
    /// <param name="match">A collection of properties that can be invoked. You cannot invoke properties from this collection; it is limited to properties that match the <paramref name="bindingAttr"/> parameter and the <paramref name="returnType"/> and <paramref name="types"/> parameters.</param>
    /// <param name="returnType">The return type of the property that is to be invoked.</param>
    /// <param name="types">The parameter types of the property that is to be invoked.</param>
    /// <param name="modifiers">An array of the same length as <paramref name="types"/> with elements that represent the attributes associated with the arguments of the method that is to be invoked.</param>
    /// <returns>The method to be invoked, or <c>null</c> (a null reference/<c>Nothing</c> in Visual Basic) if the match cannot be made.</returns>
    /// <exception cref="System.ArgumentException"><paramref name="match"/> is <see langword="null"/> or an empty array.</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="types"/> contains one or more elements that are <see langword="null"/>.</exception>
    public override sealed PropertyInfo SelectProperty(BindingFlags bindingAttr, PropertyInfo[] match, Type returnType, Type[] types, ParameterModifier[] modifiers)
    {
        // Null elements are rejected up front. A null types array is allowed and means index
        // parameters are not checked at all.
        if (types != null)
        {
            foreach (var e in types)
            {
                if (e == null)
                    throw new ArgumentNullException(nameof(types));
            }
        }

        if (match == null || match.Length == 0)
            throw new ArgumentException(PAL.Strings.NullBinderEmptyMethodListException, nameof(match));

        var candidates = (PropertyInfo[])match.Clone();

        int length = 0;

        int numberOfParameters = types != null ? types.Length : 0;

        for (int i = 0; i < candidates.Length; ++i)
        {
            int j;
            if (types != null)
            {
                var parameters = candidates[i].GetIndexParameters();

                if (parameters.Length != numberOfParameters)
                    continue;

                for (j = 0; j < numberOfParameters; ++j)
                {
                    var parameterType = parameters[j].ParameterType;

                    // Unlike SelectMethod, types here are neither resolved to UnderlyingSystemType
                    // nor passed through IsParameterOfType. Only an exact match or the any-type
                    // parameter passes directly.
                    if (parameterType == types[j] || parameterType == m_TokensBindingParameterTypeJunk)
                        continue;

                    if (parameterType.IsPrimitive)
                    {
                        if (!IsRuntimeType(types[j].UnderlyingSystemType))
                            break;
                        if (!CanChangePrimitive(types[j].UnderlyingSystemType, parameterType.UnderlyingSystemType))
                            break;
                    }
                    else
                    {
                        if (!parameterType.IsAssignableFrom(types[j]))
                            break;
                    }
                }

            }
            else
                j = 0;

            // With types null, j is 0 and so is numberOfParameters, so every property passes here
            // whatever its index parameters.
            if (j == numberOfParameters)
            {
                // A null returnType skips the return check. Otherwise a primitive property needs
                // CanChangePrimitive from returnType, and any other property must be assignable
                // from it.
                if (returnType != null)
                {
                    if (candidates[i].PropertyType.IsPrimitive)
                    {
                        if (!IsRuntimeType(returnType.UnderlyingSystemType))
                            continue;
                        if (!CanChangePrimitive(returnType.UnderlyingSystemType, candidates[i].PropertyType.UnderlyingSystemType))
                            continue;
                    }
                    else
                    {
                        if (!candidates[i].PropertyType.IsAssignableFrom(returnType))
                            continue;
                    }
                }

                candidates[length++] = candidates[i];
            }
        }

        if (length == 0)
            return null;

        if (length == 1)
            return candidates[0];

        int currentMin = 0;
        bool ambiguous = false;

        int[] paramOrder = new int[numberOfParameters];

        for (int i = 0; i < numberOfParameters; ++i)
            paramOrder[i] = i;

        for (int i = 1; i < length; ++i)
        {
            // Ties break in this order: property type, then index parameters when types were
            // given, then the properties themselves. Only a tie in all three is ambiguous.
            int j = FindMostDerivedNewSlotProp(candidates[currentMin].PropertyType, candidates[i].PropertyType, returnType);

            if (j == 0 && types != null)
            {
                j = FindMostDerivedNewSlotMeth(candidates[currentMin].GetIndexParameters(), paramOrder, null, candidates[i].GetIndexParameters(), paramOrder, null, types, null);
            }

            if (j == 0)
            {
                j = FindMostDerivedNewSlotProp(candidates[currentMin], candidates[i]);
                if (j == 0)
                    ambiguous = true;
            }

            // A result of 2 means candidate i wins. It becomes the best and clears an earlier tie.
            if (j == 2)
            {
                ambiguous = false;
                currentMin = i;
            }
        }

        if (ambiguous == true)
            throw new AmbiguousMatchException(PAL.Strings.AmbiguousMatchException);

        return candidates[currentMin];
    }

    /// <summary>
    /// Converts an <see cref="object"/> to the specified <see cref="Type"/>.
    /// </summary>
    /// <param name="value">The <see cref="object"/> to convert.</param>
    /// <param name="type">The <see cref="Type"/> to convert <paramref name="value"/> to.</param>
    /// <param name="culture">The locale to use in the conversion.</param>
    /// <returns>Never returns.</returns>
    /// <exception cref="System.InvalidOperationException">The <see cref="ReflectionBinder"/> class does not support this member.</exception>
    public override object ChangeType(object value, Type type, CultureInfo culture)
    {
        throw new InvalidOperationException(PAL.Strings.BinderMethodBindCannotBeCalledException);
    }

    /// <summary>
    /// Equals to an unsupported operation as no changes in parameter order are supported.
    /// </summary>
    /// <param name="args">The arguments with which the method is to be invoked.</param>
    /// <param name="indexes">A <see cref="T:System.Object[]"/> array that should be filled in the order being required.</param>
    /// <exception cref="T:System.InvalidOperationException">No changes in parameter order are supported.</exception>
    public override sealed void ReorderArgumentArray(ref object[] args, object indexes)
    {
        throw new InvalidOperationException(PAL.Strings.BinderMethodBindCannotBeCalledException);
    }
}
