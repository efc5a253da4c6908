/// <summary>
/// Exposes version text as a string.
/// </summary>
interface IVersionText
{
    string GetVersionText();
}
