/// <summary>
/// Answers each field-descriptor property by reading the same property from the FieldDescriptor
/// returned by GetTarget; all four are virtual.
/// </summary>
class FieldDescriptorProxy : ElementProxy<FieldDescriptor>, FieldDescriptor, ArgumentItem, ExpressionNode, IDocumentItem, IAttributeSource
{
    public virtual bool IsStatic => GetTarget().IsStatic;

    public virtual bool IsLiteral => GetTarget().IsLiteral;

    public virtual Element5 FieldType => GetTarget().FieldType;

    public virtual bool IsPublicMethod => GetTarget().IsPublicMethod;
}
