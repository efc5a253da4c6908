/// <summary>
/// The target of a <see cref="RuleSet"/>; the set only stores, compares and prints it, and no file
/// calls a member of it, so it has none.
/// </summary>
sealed class RuleTarget
{
}
