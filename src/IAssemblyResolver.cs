/*
 * Declares how names become loaded assemblies and types. It covers name resolution and
 * normalization, and loading by name or by file. It also covers the configuration that feeds them:
 * aliases, redirects, search, probe and reference paths, affixes, extensions, resolver and
 * values-provider callbacks, and flags exposed as getter and setter pairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

interface IAssemblyResolver
{
    /// <summary>
    /// NotNullIfNotNull tells nullable analysis that a non-null name yields a non-null result; only
    /// a null name may return null.
    /// </summary>
    [return: NotNullIfNotNull("name")]
    string? ResolveTypeName(string? name, FileKind kind, string? hint);

    /// <summary>
    /// Same nullability contract as ResolveTypeName, keyed on typeName.
    /// </summary>
    [return: NotNullIfNotNull("typeName")]
    string? NormalizeTypeName(string? typeName);

    [return: NotNullIfNotNull("assemblyName")]
    AssemblyInfo? NormalizeAssemblyName(AssemblyInfo? assemblyName);

    /// <summary>
    /// path is nullable, so callers may load by assembly name alone.
    /// </summary>
    Assembly LoadAssembly(AssemblyInfo assemblyName, string? path);
    Assembly LoadAssemblyFile(string path);
    void AddAlias(string name, string alias);
    void AddRedirect(AssemblyInfo from, AssemblyInfo to);
    void AddAssembly(AssemblyInfo assemblyName);
    void RemoveAssembly(AssemblyInfo assemblyName);
    void AddReferencePath(string path);
    bool GetIsEnabled();
    void SetIsEnabled(bool value);
    bool GetIsLoaded();
    void SetIsLoaded(bool value);
    bool GetIsSealed();
    void SetIsSealed(bool value);
    void AddSearchPath(string path);
    void AddProbePath(string path);
    void AddFolder(string path);
    void AddFolders(IEnumerable<string> paths);
    void AddExtension(string extension);
    void AddPrefix(string prefix);
    bool GetIsCaseSensitive();
    void AddSuffix(string suffix);
    void AddNameResolver(DisplayNameResolver resolver);
    void SetNameResolver(DisplayNameResolver resolver);
    void AddDisplayResolver(DisplayNameResolver resolver);
    void RemoveNameResolver(DisplayNameResolver resolver);
    void RemoveDisplayResolver(DisplayNameResolver resolver);
    void AddFilter(DisplayNameResolver resolver);
    void AddValuesProvider(ValuesProvider provider);
    void SetValuesProvider(ValuesProvider provider);

    AssemblyInfo? Target { get; set; }

    AssemblyInfo GetCurrent();
    void SetCurrent(AssemblyInfo assemblyName);
    IEnumerable<string> EnumerateNames(string name, NameEnumerationOptions options);
    void AddName(string name);
    /// <summary>
    /// The Lazy overloads let callers register names that are computed only when the Lazy value is
    /// first read.
    /// </summary>
    void AddLazyName(Lazy<string> name);
    void AddNames(IEnumerable<string> names);
    void AddLazyNames(Lazy<IEnumerable<string>> names);
    void AddType(ServiceContext2 context);
    bool GetIsResolved();
    void SetIsResolved(bool value);
    IEnumerable<string> GetResolvedNames();
}
