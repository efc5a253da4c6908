/// <summary>
/// Distinguishes Full, Mono and Core runtimes; Full is 0, the default value.
/// </summary>
internal enum RuntimeFlavor
{
	Full,
	Mono,
	Core
}
