/*
 * Captures a module's assembly identity and code base once at construction, then builds a fresh
 * AssemblyName from them on each call.
 */
using System;
using System.Reflection;

sealed class AssemblyNameBuilder {
    readonly AssemblyIdentity5 identity;
    readonly string codeBase;

    public AssemblyNameBuilder(AttributedModule module) {
        this.identity = module.GetMetadataStore().GetAssemblyRow().GetIdentity();
        this.codeBase = ReflectedAssembly.GetCodeBase(module);
    }

    public AssemblyName GetAssemblyName() {
        var identity = this.identity;
        var name = identity.ToAssemblyName();
        // An identity without a public key gets an explicitly empty key array.
        if (!AssemblyValidator.HasPublicKey((AssemblyInfo)identity))
            name.SetPublicKey(Array.Empty<byte>());
        name.CodeBase = codeBase;
        return name;
    }
}
