/// <summary>
/// A failure that carries a message (AssemblyLoadFailure sets a fixed one).
/// </summary>
internal abstract class Failure
{
    string m_Message;

    protected void SetMessage(string message)
    {
        m_Message = message;
    }

    public override string ToString() => m_Message;
}
