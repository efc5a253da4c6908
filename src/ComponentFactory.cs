/// <summary>
/// Creates a new Component2 row source per call, at fixed priority -990.
/// </summary>
sealed class ComponentFactory : ProviderBase2
{
    public IRowSource CreateComponent() => new Component2();

    public int Priority => -990;
}
