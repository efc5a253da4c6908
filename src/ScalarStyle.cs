/// <summary>
/// Scalar styles: plain, single- and double-quoted, literal and folded, with Any first as 0.
/// </summary>
internal enum ScalarStyle
{
	Any,
	Plain,
	SingleQuoted,
	DoubleQuoted,
	Literal,
	Folded
}
