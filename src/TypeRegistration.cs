/// <summary>
/// A registration that an ITypeRegistry takes.
/// </summary>
internal sealed class TypeRegistration
{
}
