/// <summary>
/// Class with no state and one public empty constructor.
/// </summary>
internal sealed class EmptyMarker
{
  public EmptyMarker()
  {
  }
}
