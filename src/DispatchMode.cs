/// <summary>
/// Selects Any, Block or Flow dispatch; Any is 0, the default value.
/// </summary>
internal enum DispatchMode
{
	Any,
	Block,
	Flow
}
