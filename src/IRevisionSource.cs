/// <summary>
/// Exposes an integer revision number.
/// </summary>
interface IRevisionSource
{
    int GetRevision();
}
