/// <summary>
/// Transforms a by-ref string, so it can change the caller's value, and returns a nullable result.
/// </summary>
interface IRefStringTransform
{
    string? Transform(ref string value);
}
