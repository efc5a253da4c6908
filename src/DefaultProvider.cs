/// <summary>
/// Holds one shared DefaultProvider instance in the nested holder's static field.
/// </summary>
internal class DefaultProvider : ProductNameProvider
{
    public sealed class DefaultProviderHolder
    {
        public static readonly DefaultProvider Instance = new DefaultProvider();
    }
}
