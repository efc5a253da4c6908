/// <summary>
/// Abstract IProcessor base with no members beyond a protected, empty constructor.
/// </summary>
internal abstract class BaseRecord : IProcessor
{
  protected BaseRecord()
  {
  }
}
