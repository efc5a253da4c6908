/// <summary>
/// Takes options; the option handlers derive from it.
/// </summary>
internal interface IOptionSink
{
}
