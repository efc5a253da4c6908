/// <summary>
/// The locator of V82 components: major version 10, and the kind U4 that only this version has,
/// whose folder carries the process name (as SpecialRuntimeLocator does for its own kinds).
/// </summary>
class RegistrySettings : DotNetLocator
{
	public RegistrySettings(ExecutionState kind) :
		base(kind)
	{
	}

	public override int GetMajorVersion() => 10;

	protected override string? GetFolderName() =>
		GetKind() == ExecutionState.U4 ? TextTable.GetString(1291584169) : base.GetFolderName();

	public override string GetProcessName() =>
		GetKind() == ExecutionState.U4 ? TextTable.GetString(1291584169) : base.GetProcessName();
}
