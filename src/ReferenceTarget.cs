/// <summary>
/// The target that a range entry points into.
/// </summary>
internal class ReferenceTarget
{
}
