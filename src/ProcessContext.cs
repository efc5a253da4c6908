/// <summary>
/// The context that a stream transform (IStreamTransform) and a filter chain (IFilterChain) run in.
/// </summary>
internal sealed class ProcessContext
{
}
