/*
 * Keeps an assembly name beside a weak reference to the assembly, so Assembly may return null once
 * that assembly has been collected.
 */
using System;
using System.Reflection;

sealed class AssemblyReference3
{
    WeakReference assemblyReference;
    string assemblyName;

    public AssemblyReference3(Assembly assembly, string assemblyName)
    {
        assemblyReference = new WeakReference(assembly);
        this.assemblyName = assemblyName;
    }

    public Assembly Assembly => (Assembly)assemblyReference.Target;

    public string AssemblyName => assemblyName;
}
