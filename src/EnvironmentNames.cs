/// <summary>
/// Holds one public static string field; both constructors are empty.
/// </summary>
internal sealed class EnvironmentNames
{
  public static string name;

  static EnvironmentNames()
  {
  }

  public EnvironmentNames()
  {
  }
}
