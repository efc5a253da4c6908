/// <summary>
/// Returns whether a Node2 passes structural validation.
/// </summary>
internal interface IStructureValidator
{
	bool Validate(Node2 node);
}
