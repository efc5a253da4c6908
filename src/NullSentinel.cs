/// <summary>
/// Stateless transformer with one shared static instance.
/// </summary>
internal sealed class NullSentinel : ITransformer
{
  public NullSentinel()
  {
  }

  public static readonly NullSentinel Instance = new NullSentinel();
}
