/// <summary>
/// Gives one shared instance of equal strings.
/// </summary>
static class StringInterner
{
    public static string Intern(string s)
    {
        return string.Intern(s);
    }
}
