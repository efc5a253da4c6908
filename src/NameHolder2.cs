/// <summary>
/// Text record that carries a single settable name string.
/// </summary>
sealed class NameHolder2 : TextRecordBase
{
    string name;

    public string Name { get => name; set => name = value; }
}
