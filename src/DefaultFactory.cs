/// <summary>
/// Factory with priority zero that returns a new DefaultRowSource on each call.
/// </summary>
sealed class DefaultFactory : ProviderBase2
{
    public IRowSource CreateRowSource() => new DefaultRowSource();

    public int Priority => 0;
}
