/// <summary>
/// Locates resources for an assembly and returns a nullable batch result.
/// </summary>
interface IResourceLocator
{
    IBatchResult? Locate(AssemblyInfo assembly);
}
