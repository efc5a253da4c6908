/*
 * A MethodInfoBase whose name comes from the string table, whose parameters come from
 * CreateParameters(0) and whose return type comes from GetReturnType.
 */
using System;
using System.Reflection;

sealed class ForwardingMethodInfo : MethodInfoBase
{
    public override string Name => StringTable4.GetString(-662047873);

    public override ParameterInfo[] GetParameters() => CreateParameters(0);

    public override Type ReturnType => GetReturnType();
}
