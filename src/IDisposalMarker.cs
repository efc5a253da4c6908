/// <summary>
/// Lets an object be flagged as disposed through a single call.
/// </summary>
interface IDisposalMarker
{
    void MarkDisposed();
}
