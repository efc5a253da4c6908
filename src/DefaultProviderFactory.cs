/*
 * Each call returns a new dhn row source, with a fixed priority of 10.
 */
#nullable enable

internal sealed class DefaultProviderFactory : ProviderBase2
{
    public IRowSource CreateProvider() => new dhn();

    public int Priority => 10;
}
