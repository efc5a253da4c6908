/// <summary>
/// Creates a new cbc row source on each call and reports a constant block kind.
/// </summary>
internal sealed class ObjectFactory : ProviderBase2
{
    public IRowSource CreateBlock() {
        return new cbc();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int BlockKind() {
        return 0xf830;
    }

}
