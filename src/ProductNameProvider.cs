/// <summary>
/// Returns a text-table display name; Holder exposes one shared instance.
/// </summary>
class ProductNameProvider : IDisplayNamed
{
    public string GetDisplayName() => TextTable.GetString(1291584833);

    public sealed class Holder
    {
        public static readonly ProductNameProvider Instance = new ProductNameProvider();
    }
}
