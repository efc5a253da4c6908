/// <summary>
/// The names that CommandLineParser gives the positional elements, in order.
/// </summary>
internal sealed class PositionalNames
{
    readonly string[] m_Names;

    public PositionalNames(params string[] names) => m_Names = names;

    public int GetCount() => m_Names.Length;

    public string this[int index] => m_Names[index];
}
