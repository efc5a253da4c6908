/// <summary>
/// Judges whether an installed tool can run: through its setup instance or its registry entry.
/// </summary>
interface IToolAvailability
{
    Feature GetCapability();
}
