/// <summary>
/// The host that a runtime target names (<see cref="VersionedName2"/>): its name.
/// </summary>
interface TargetHost
{
	string Name { get; }
}
