/// <summary>
/// The mode of a <see cref="ResolverSource"/>, which it starts in (Initial) and keeps in m_Mode.
/// </summary>
sealed partial class ResolverSource
{
    internal enum Mode
    {
        Initial = 0,
    }

    void SetMode(Mode mode)
    {
        m_Mode = mode;
    }
}
