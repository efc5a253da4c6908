/// <summary>
/// A node of a method body or signature tree that metadata rows point at once resolved. It holds no
/// members yet: only the ones that compiled callers use are added.
/// </summary>
internal class Node2
{
}
