/// <summary>
/// Base of the contexts that a pass holds in its list (ContextHolder2, PassContext).
/// </summary>
internal abstract class ContextBase
{
}
