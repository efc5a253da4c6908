/// <summary>
/// Exposes a key name as a string.
/// </summary>
interface IKeyName
{
    string GetKeyName();
}
