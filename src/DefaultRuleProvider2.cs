/// <summary>
/// Supplies a DefaultRule2 as its rule, with fixed priority 100.
/// </summary>
sealed class DefaultRuleProvider2 : ProviderBase2
{
    public IRowSource CreateRule() => new DefaultRule2();

    public int Priority => 100;
}
