/// <summary>
/// The writer that a holder keeps and a plug-in hands over (<see cref="KeyHolder"/>,
/// <see cref="ServiceHolder"/>, <see cref="LayoutTable"/>).
/// </summary>
internal interface ICesWriter
{
}
