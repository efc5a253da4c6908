/// <summary>
/// Extends ILicenseCheck2 with access to an item set and a sorted item set.
/// </summary>
interface IEnumerableProvider : ILicenseCheck2
{
    CharSetBase GetItems();
    CharSetBase GetSortedItems();
}
