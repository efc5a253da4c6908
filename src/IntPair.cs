/// <summary>
/// Immutable holder for two integers, set once by the constructor and read back through two
/// getters.
/// </summary>
class IntPair
{
    readonly int m_First;
    readonly int m_Second;

    public IntPair(int first, int second)
    {
        m_First = first;
        m_Second = second;
    }

    public int GetFirst()
    {
        return m_First;
    }

    public int GetSecond()
    {
        return m_Second;
    }
}
