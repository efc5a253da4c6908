using System;

/// <summary>
/// Which component kinds an enumeration gives: the main kind, the other kinds, or both.
/// </summary>
[Flags]
enum ComponentFilter
{
	None = 0,
	InclMaj = 1,
	InclMin = 2,
	All = InclMaj | InclMin,

	/// <summary>
	/// The Express editions, which are the other kinds.
	/// </summary>
	Express = InclMin
}
