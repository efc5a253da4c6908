/// <summary>
/// Writes a key-value string pair, with an optional index.
/// </summary>
interface IKeyValueWriter
{
    void Write(string key, string value, int? index);
}
