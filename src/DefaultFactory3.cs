/// <summary>
/// Each CreateNode call returns a new ComponentExporter, and NodePriority is fixed at -770.
/// </summary>
sealed class DefaultFactory3 : ProviderBase2
{
    public IRowSource CreateNode() => new ComponentExporter();
    public int NodePriority { get { return -770; } }
}
