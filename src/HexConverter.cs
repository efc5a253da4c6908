/// <summary>
/// Maps 0–9 to '0'–'9', and 10 upward to 'a' onward.
/// </summary>
static class HexConverter
{
    public static char ToHexDigit(int value)
    {
        if (value > 9)
            return (char)(value - 10 + 'a');
        return (char)(value + '0');
    }
}
