/// <summary>
/// Reports access and grants or clears it through string transforms.
/// </summary>
interface IFlagAccessor
{
    bool HasAccess();
    void GrantAccess(IRefStringTransform transform);
    void ClearAccess(IRefStringTransform transform);
}
