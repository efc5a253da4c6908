/// <summary>
/// Splits a type name at its first '[': "List[int]" gives "List" with suffix "[int]", and a name
/// with no bracket is returned whole with a null suffix.
/// </summary>
internal sealed class TypeNameHelper
{
    internal static string SplitAtBracket(string typeName, out string suffix)
    {
        int index = typeName.IndexOf('[');
        if (index < 0)
        {
            suffix = null;
            return typeName;
        }
        suffix = typeName.Substring(index);
        return typeName.Substring(0, index);
    }
}
