/// <summary>
/// Extends Hook and IAnnotated with a scoped-item state and a boolean flag.
/// </summary>
interface IFlagState : Hook, IAnnotated
{
    void SetState(ScopedItem item);
    void SetFlag(bool value);
}
