/// <summary>
/// Compares string pairs, resolves product names and exposes a change notifier.
/// </summary>
interface IProductInfo2
{
    IChangeNotifier GetNotifier();
    bool IsMatch(string a, string b);
    bool Equals(string a, string b);
    string GetProductName(string name);
}
