/*
 * Adapts a reflection MethodInfo to the element model. Each reflected type, parameter or base
 * method is passed through the matching Context wrapper, so callers see wrapped objects rather
 * than reflection ones.
 */
using System.Linq;
using System.Reflection;

sealed class MethodWrapper : MethodInfoAdapter<MethodInfo>, Candidate, IVisitable, ArgumentItem, ExpressionNode, IDocumentItem, IAttributeSource
{
    public Element5 ReturnType => Context.WrapType(Member.ReturnType);

    public ParameterDescriptor ReturnParameter => Context.WrapParameter(Member.ReturnParameter);

    public override bool GetAccessModifiers() => Member.IsStatic;

    public Candidate GetBaseDefinition() => Context.WrapMethod(Member.GetBaseDefinition());

    public Element5[] GetGenericArguments() =>
        Member.GetGenericArguments()
        .Select(x => Context.WrapType(x))
        .ToArray();
}
