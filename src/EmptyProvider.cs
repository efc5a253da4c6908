/*
 * Provider with priority zero that creates a new AttributeSourceProvider on every call to
 * CreateDefault.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class EmptyProvider : ProviderBase2
{
    public IRowSource CreateDefault()
    {
        return new AttributeSourceProvider();
    }

    [SpecialName]
    public int GetPriority()
    {
        return 0;
    }
}
