/*
 * Describes a reflected method or constructor held in Member by exposing its parameters, access
 * level and modifier flags. Each parameter is wrapped through Context.WrapParameter, and the
 * modifier flags are read from the method's attribute bits.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using System.Reflection;

abstract class MethodInfoAdapter<TMethod> :
    TypeMirrorBase<TMethod>,
    IVisitable,
    ArgumentItem,
    ExpressionNode,
    IDocumentItem,
    IAttributeSource
    where TMethod : MethodBase
{
    /// <summary>
    /// This builds a new list on every access, with one wrapped descriptor per reflected parameter
    /// in declaration order.
    /// </summary>
    public IReadOnlyList<ParameterDescriptor> Parameters =>
        Member.GetParameters().Select(CreateParameter).ToList();

    public bool IsPublicMethod() => Member.IsPublic;

    /// <summary>
    /// Masking with MemberAccessMask selects at most one access flag. Abstract, Final and
    /// SpecialName then add their flags independently. For example, a public abstract method yields
    /// Public | Abstract. Private access matches no case and adds no access flag.
    /// </summary>
    public override NodeFlags2 GetAccessModifiers()
    {
        var attributes = Member.Attributes;
        NodeFlags2 flags = default;

        switch (attributes & MethodAttributes.MemberAccessMask)
        {
            case MethodAttributes.FamANDAssem:
                flags |= NodeFlags2.PrivateProtected;
                break;
            case MethodAttributes.Assembly:
                flags |= NodeFlags2.Internal;
                break;
            case MethodAttributes.Family:
                flags |= NodeFlags2.Protected;
                break;
            case MethodAttributes.FamORAssem:
                flags |= NodeFlags2.ProtectedInternal;
                break;
            case MethodAttributes.Public:
                flags |= NodeFlags2.Public;
                break;
        }

        if ((attributes & MethodAttributes.Abstract) != 0)
            flags |= NodeFlags2.Abstract;
        if ((attributes & MethodAttributes.Final) != 0)
            flags |= NodeFlags2.Sealed;
        if ((attributes & MethodAttributes.SpecialName) != 0)
            flags |= NodeFlags2.SpecialName;

        return flags;
    }

    public bool HasGenericSignature() => Member.IsGenericMethod;

    public bool IsAbstractMethod() => Member.IsAbstract;

    public bool IsVirtualMethod() => Member.IsVirtual;

    public bool IsSealedMethod() => Member.IsFinal;

    public bool IsSpecialNameMethod() => Member.IsSpecialName;

    ParameterDescriptor CreateParameter(ParameterInfo parameter) => Context.WrapParameter(parameter);
}
