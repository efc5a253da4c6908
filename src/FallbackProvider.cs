/// <summary>
/// Provider with priority -3000 whose row sources are always new DefaultRowSource instances.
/// </summary>
sealed class FallbackProvider : ProviderBase2
{
    public int Priority => -3000;

    public IRowSource CreateRowSource() => new DefaultRowSource();
}
