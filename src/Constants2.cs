/// <summary>
/// Holds one public static string field; both constructors are empty.
/// </summary>
internal sealed class Constants2
{
  public static string name;

  static Constants2()
  {
  }

  public Constants2()
  {
  }
}
