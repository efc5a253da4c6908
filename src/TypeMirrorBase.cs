/*
 * Base for reflection member mirrors: Name is read straight from the MemberInfo, DeclaringType is
 * wrapped through Context, and attributes come from GetCustomAttributesData.
 */
using System.Collections.Generic;
using System.Reflection;

abstract class TypeMirrorBase<T> : AttributeReader<T>, ExpressionNode, IDocumentItem, IAttributeSource
    where T : MemberInfo
{
    public string Name => Member.Name;

    public Element5? DeclaringType => Context.WrapType(Member.DeclaringType);

    protected override IEnumerable<CustomAttributeData> LoadAttributes() => Member.GetCustomAttributesData();
}
