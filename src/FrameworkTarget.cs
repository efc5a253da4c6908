/// <summary>
/// Base of the runtimes that the installer targets (RuntimeTarget).
/// </summary>
abstract class FrameworkTarget
{
}
