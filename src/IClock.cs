/// <summary>
/// Reports elapsed time as a tick count.
/// </summary>
internal interface IClock
{
	long GetElapsedTicks();
}
