/// <summary>
/// The locator of V2022 components: major version 15.
/// </summary>
class ValueSettings : PlatformTraits
{
	public ValueSettings(ExecutionState kind) :
		base(kind)
	{
	}

	public override int GetMajorVersion() => 15;
}
