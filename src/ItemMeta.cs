/// <summary>
/// A member of a type as the metadata rows describe it (the base of properties, methods and the
/// like). It holds no members yet: only the ones that compiled callers use are added.
/// </summary>
internal abstract class ItemMeta
{
}
