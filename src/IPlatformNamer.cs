/// <summary>
/// The directories of a runtime by architecture, with the one architecture chosen for this
/// process (<see cref="ArchitectureSet"/>).
/// </summary>
interface IPlatformNamer
{
}
