/// <summary>
/// Declares a single parameterless Provision step, which the AsyncStates classes implement.
/// </summary>
interface IProvisionable
{
    void Provision();
}
