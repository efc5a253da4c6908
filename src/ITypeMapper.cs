/// <summary>
/// Maps an assembly description to a service context.
/// </summary>
interface ITypeMapper
{
    ServiceContext2 GetContext(AssemblyInfo assembly);
}
