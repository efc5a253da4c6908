/*
 * Resolves type names, invokes methods on targets, and exposes text settings.
 */
using System;
using System.Reflection;

interface ITypeResolver
{
    Type? ResolveType(string name);
    Binding2 Invoke(MethodBase method, object target);
    string ResolveName(string name);
    TextSettings GetContext();
}
