/// <summary>
/// A single Start method for objects that need an explicit startup call.
/// </summary>
internal interface IInitializable
{
	void Start();
}
