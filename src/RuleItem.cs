/// <summary>
/// One item of a <see cref="RuleSet"/>; the set only stores, compares and prints its list, and no
/// file calls a member of it, so it has none.
/// </summary>
sealed class RuleItem
{
}
