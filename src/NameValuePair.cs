/// <summary>
/// Mutable pair of a name string and a value string, copied by value as a struct.
/// </summary>
struct NameValuePair
{
    public string Name;
    public string Value;
}
