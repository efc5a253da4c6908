/// <summary>
/// The messages of the global-namespace classes (the resource class that their resource file would
/// have generated).
/// </summary>
static class Strings
{
    /// <summary>
    /// A platform version text that does not parse.
    /// </summary>
    internal const string String000 = "The platform version is not in a correct format.";
}
