/*
 * A ConstructorInfo that stands in for another ConstructorInfo, which it builds only when first
 * needed. A subclass supplies the real constructor through CreateTarget, and GetTarget caches it
 * in a field. Each reflection member below except MemberType calls GetTarget and forwards to the
 * cached object, so the first such call pays the cost of building it. After that, every call
 * returns the target's own answer unchanged.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

abstract class ConstructorInfoProxy : ConstructorInfo
{

    /// <summary>
    /// Holds the cached real constructor. It stays null until GetTarget first succeeds and is never
    /// cleared afterwards.
    /// </summary>
    ConstructorInfo? target;

    /// <summary>
    /// Called by GetTarget only while the cache is empty, so it normally runs once per proxy
    /// instance.
    /// </summary>
    protected abstract ConstructorInfo CreateTarget();

    /// <summary>
    /// Builds the target on first use and returns the cached one afterwards. If CreateTarget
    /// throws, the field is not assigned, so the exception reaches the caller and the next call
    /// tries again.
    /// </summary>
    public ConstructorInfo GetTarget()
    {
        if (target == null)
            target = CreateTarget();

        return target;
    }

    /// <summary>
    /// This overload takes no target object, so the call goes to the real constructor to create a
    /// new instance.
    /// </summary>
    public override object? Invoke(BindingFlags invokeAttr, Binder? binder, object?[]? parameters, CultureInfo? culture)
    {
        {
            return GetTarget().Invoke(invokeAttr, binder, parameters, culture);
        }
    }

    /// <summary>
    /// This overload passes obj through to the real constructor along with the binding flags,
    /// binder, arguments and culture.
    /// </summary>
    public override object? Invoke(object? obj, BindingFlags invokeAttr, Binder? binder, object?[]? parameters, CultureInfo? culture)
    {
        {
            return GetTarget().Invoke(obj, invokeAttr, binder, parameters, culture);
        }
    }

    public override RuntimeMethodHandle MethodHandle
    {
        get { return GetTarget().MethodHandle; }
    }

    public override MethodAttributes Attributes
    {
        get { return GetTarget().Attributes; }
    }

    public override CallingConventions CallingConvention
    {
        get { return GetTarget().CallingConvention; }
    }

    public override ParameterInfo[] GetParameters()
    {
        return GetTarget().GetParameters();
    }

    public override bool IsGenericMethodDefinition
    {
        get { return GetTarget().IsGenericMethodDefinition; }
    }

    public override Type[] GetGenericArguments()
    {
        return GetTarget().GetGenericArguments();
    }

    public override bool ContainsGenericParameters
    {
        get { return GetTarget().ContainsGenericParameters; }
    }

    public override MethodBody? GetMethodBody()
    { return GetTarget().GetMethodBody(); }

    public override MethodImplAttributes GetMethodImplementationFlags()
    { return GetTarget().GetMethodImplementationFlags(); }

    /// <summary>
    /// Answered locally instead of through GetTarget, so checking the member kind never triggers
    /// CreateTarget.
    /// </summary>
    public override MemberTypes MemberType
    {
        get { return MemberTypes.Constructor; }
    }

    public override Type? DeclaringType
    {
        get { return GetTarget().DeclaringType; }
    }

    public override string Name
    {
        get { return GetTarget().Name; }
    }

    public override int MetadataToken
    {
        get { return GetTarget().MetadataToken; }
    }

    public override Module Module
    {
        get { return GetTarget().Module; }
    }

    public override Type? ReflectedType
    {
        get { return GetTarget().ReflectedType; }
    }

    public override object[] GetCustomAttributes(Type attributeType, bool inherit)
    {
        return GetTarget().GetCustomAttributes(attributeType, inherit);
    }

    public override object[] GetCustomAttributes(bool inherit)
    {
        return GetTarget().GetCustomAttributes(inherit);
    }

    public override bool IsDefined(Type attributeType, bool inherit)
    {
        return GetTarget().IsDefined(attributeType, inherit);
    }

    public override IList<CustomAttributeData> GetCustomAttributesData()
    {
        return GetTarget().GetCustomAttributesData();
    }
}
