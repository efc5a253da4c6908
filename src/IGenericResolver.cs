/// <summary>
/// Builds a ScopedItem or an ItemMatch from a Node2 for a given ExpressionKind.
/// </summary>
internal interface IGenericResolver
{
	ScopedItem CreateTypeHandle(Node2 node, ExpressionKind kind, hk options);

	ItemMatch CreateHandle(Node2 node, ExpressionKind kind);
}
