internal sealed partial class Slot2
{
    /// <summary>
    /// What a signature slot holds besides its token.
    /// </summary>
    internal struct Entry
    {
    }
}
