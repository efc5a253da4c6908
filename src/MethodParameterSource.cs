/*
 * Presents an arbitrary MethodBase as a ConstructorInfo, so it can be passed where a constructor
 * is expected. Name, token, module, declaring type, parameters, attributes, body and custom
 * attribute data are read straight from the wrapped method, but MemberType always reports
 * Constructor whatever was wrapped. Both Invoke overloads, MethodHandle and the typed attribute
 * queries throw instead of forwarding, so callers can inspect the wrapped member but cannot run it
 * through this object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

#region MethodParameterSource

/// <summary>
/// Represents a constructor from arbitrary member.
/// </summary>
internal class MethodParameterSource : ConstructorInfo
{
    /// <summary>
    /// The wrapped member that every forwarding override reads; it is readonly, so it never changes
    /// after construction.
    /// </summary>
    private readonly MethodBase innerMethod;

    #region Constructors

    public MethodParameterSource(MethodBase innerMethodBase)
    {
        innerMethod = innerMethodBase;
    }

    #endregion

    #region Container Operations

    /// <summary>
    /// Gets the inner method base object stored in the container.
    /// </summary>
    public MethodBase GetWrappedMethod() => innerMethod;

    #endregion

    #region MemberInfo Intrinsic

    public override int MetadataToken
        => innerMethod.MetadataToken;

    public override string ToString()
        => innerMethod.ToString();

    public override Module Module => innerMethod.Module;

    public override Type DeclaringType
        => innerMethod.DeclaringType;

    public override string Name => innerMethod.Name;

    public override object[] GetCustomAttributes(bool inherit)
    {
        throw ExceptionFactory2.azap();
    }

    public override object[] GetCustomAttributes(Type attributeType, bool inherit)
    {
        throw ExceptionFactory2.azap();
    }

    public override bool IsDefined(Type attributeType, bool inherit)
    {
        throw ExceptionFactory2.azap();
    }

    #endregion

    #region MethodBase Intrinsic

    /// <summary>
    /// Uses the wrapped method's declaring type rather than its reflected type, so a method fetched
    /// through a derived type reports the base type here.
    /// </summary>
    public override Type ReflectedType => DeclaringType;

    /// <summary>
    /// Unlike GetParameters, this goes through ReflectionExtensions.GetParameterInfos and hands
    /// back a read-only list.
    /// </summary>
    internal IReadOnlyList<ParameterInfo> GetParameterList()
        => ReflectionExtensions.GetParameterInfos(innerMethod);

    public override ParameterInfo[] GetParameters()
    {
        return innerMethod.GetParameters();
    }

    public override MethodAttributes Attributes => innerMethod.Attributes;

    public override CallingConventions CallingConvention
        => innerMethod.CallingConvention;

    /// <summary>
    /// Reports Constructor even when the wrapped member is an ordinary method, so member-type
    /// checks treat the wrapper as a constructor.
    /// </summary>
    public override MemberTypes MemberType
        => MemberTypes.Constructor;

    public override bool IsGenericMethodDefinition
        => innerMethod.IsGenericMethodDefinition;

    public override MethodBody GetMethodBody()
    {
        return innerMethod.GetMethodBody();
    }

    /// <summary>
    /// This MethodBase-level overload throws NotSupportedException directly, while the
    /// ConstructorInfo overload below throws through ExceptionFactory2.
    /// </summary>
    public override object Invoke(
        BindingFlags invokeAttr,
        Binder binder,
        object[] parameters,
        CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public override MethodImplAttributes GetMethodImplementationFlags()
    {
        return innerMethod.GetMethodImplementationFlags();
    }

    public override RuntimeMethodHandle MethodHandle
    {
        get => throw ExceptionFactory2.azaq();
    }

    #endregion

    #region ConstructorInfo Intrinsic

    public override object Invoke(
        object obj,
        BindingFlags invokeAttr,
        Binder binder,
        object[] parameters,
        CultureInfo culture)
    {
        throw ExceptionFactory2.azar();
    }

    #endregion

    #region CustomAttributeProvider Intrinsic

    /// <summary>
    /// Attribute data is forwarded even though GetCustomAttributes and IsDefined throw, so code
    /// that needs attributes must use this method.
    /// </summary>
    public override IList<CustomAttributeData> GetCustomAttributesData()
        => innerMethod.GetCustomAttributesData();

    #endregion

    #region Object Intrinsic

    /// <summary>
    /// Equality is decided by ArrayTypeInfo.aepz; an argument that is not a ConstructorInfo reaches
    /// it as null.
    /// </summary>
    public override bool Equals(object obj)
        => ArrayTypeInfo.aepz(this, obj as ConstructorInfo);

    /// <summary>
    /// The hash comes from the wrapped method, so two wrappers around the same method hash alike.
    /// </summary>
    public override int GetHashCode()
        => innerMethod.GetHashCode();

    #endregion

    #region Features

    /// <summary>
    /// Fixed at false instead of being read from the wrapped method.
    /// </summary>
    public override bool IsSecurityCritical => false;

    public override bool IsSecuritySafeCritical => false;

    #endregion
}

#endregion
