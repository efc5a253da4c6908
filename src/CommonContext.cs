/// <summary>
/// The context a tool discovery runs in; the default value is the running machine.
/// </summary>
readonly struct CommonContext
{
}
