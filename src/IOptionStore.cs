/// <summary>
/// Typed named option storage with get, try-get, set, remove, clear and an enabled switch.
/// </summary>
interface IOptionStore
{
    void SetEnabled(bool enabled);
    void Clear();
    T GetValue<T>(string name);
    bool TryGetValue<T>(string name, out T value);
    void SetValue(string name, object value);
    bool Remove(string name);
}
