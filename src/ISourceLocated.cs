/// <summary>
/// Represents an object that knows its source location.
/// </summary>
interface ISourceLocated
{
	/// <summary>
	/// Gets the URI of the source.
	/// </summary>
	string SourceUri { get; }
}
