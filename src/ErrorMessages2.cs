/// <summary>
/// The messages of the errors that the markup collections and values raise.
/// </summary>
static class ErrorMessages2
{
	internal static string UseStringsForKeysAndValues => "The keys and values must be strings.";

	internal static string InvalidFormat => "The text is not in the expected format.";
}
