/// <summary>
/// A signature read from a blob, known by its element type.
/// </summary>
internal class TypeSignature
{
    public readonly ConstantType ElementType;

    public TypeSignature(ConstantType elementType)
    {
        ElementType = elementType;
    }
}
