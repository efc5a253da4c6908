/// <summary>
/// A character source that can be read ahead of its position (<see cref="LookaheadReader"/>).
/// </summary>
internal interface ILookahead
{
	bool AtEnd { get; }
}
