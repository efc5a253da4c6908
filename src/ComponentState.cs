/// <summary>
/// The versions a component is registered for, oldest first, each read through its own locator
/// (RuntimeInstallation): V8 through RuntimeLocator, V81 DotNetLocator, V82 RegistrySettings,
/// V9 SpecialRuntimeLocator, V2020 FixedSettings, V2021 PlatformTraits, V2022 ValueSettings.
/// Versions from <see cref="Limited"/> on apply only to supported kinds; from
/// <see cref="Unsupported"/> on not at all.
/// </summary>
enum ComponentState
{
	V8,
	V81,
	V82,
	V9,
	V2020,
	V2021,
	V2022,
	Limited,
	Unsupported,

	Runtime = V8,
	DotNet = V81,
	Registry = V82,
	SpecialRuntime = V9,
	Fixed = V2020,
	Platform = V2021,
	Value = V2022
}
