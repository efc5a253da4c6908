/// <summary>
/// What loads the assemblies that a declaration collection refers to.
/// </summary>
internal interface IAssemblyLoader
{
}
