/// <summary>
/// Holds a title set in the constructor and returns it unchanged.
/// </summary>
sealed class NameHolder : INamed
{
    string title;

    public NameHolder(string title) => this.title = title;

    public string GetTitle() => title;
}
