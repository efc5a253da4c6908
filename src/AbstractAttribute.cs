/// <summary>
/// Abstract IVisitor base with no members beyond a protected, empty constructor.
/// </summary>
internal abstract class AbstractAttribute : IVisitor
{
  protected AbstractAttribute()
  {
  }
}
