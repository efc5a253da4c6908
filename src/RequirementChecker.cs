/*
 * Module that reports installation as needed only when the package store's keys contain a fixed
 * assembly identity under loose name comparison, and that contributes one GlobalJsonModule part.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

sealed class RequirementChecker : ModuleBase
{
    [Import]
    IDependencyHost _deploymentPackageStore;

    public override bool IsInstallationNeeded()
    {
        if (!_deploymentPackageStore.Packages.GetKeys().Contains(new AssemblyIdentity5(StringTable4.airm(-662027727)), NameComparer.Loose()))
            return false;

        return true;
    }

    public override IEnumerable<IRecord4> CreateParts() =>
        new IRecord4[]
        {
            new GlobalJsonModule()
        };
}
