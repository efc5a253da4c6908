using System;
using System.Reflection;

/// <summary>
/// The context that reflection over loaded metadata resolves core types in: its primary assembly
/// (the one that holds System.Object) and the core type of a kind, as TypeAssignability asks them.
/// </summary>
internal interface IAssemblyResolver2
{
    Assembly GetPrimaryAssembly();

    Type GetTypeByReference(ArgumentKind2 typeReference);
}
