/*
 * Several classes lazily enumerate values here: candidate project files, looked-up items, JSON
 * child objects, a single path, resolved names and accepted composable parts. Each member is an
 * iterator, so its body runs only when a caller starts enumerating. State such as
 * _projectPathFound changes, and exceptions are thrown, at that point rather than when the member
 * is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using Talrono.FX.Data.Json.Dom;

[Export, Export(typeof(IProductInfo2)), Export(typeof(IInitializable))]
sealed partial class ConfigFileLocator : IProductInfo2, IInitializable
{
    internal IEnumerable<string> ConfigFiles
    {
        get
        {
            // Reset on every new enumeration, so the flag reflects only the most recent pass.
            _projectPathFound = false;

            string projectPath = _projectSource.GetProjectPath();
            if (!String.IsNullOrEmpty(projectPath) && File.Exists(projectPath))
            {
                _projectPathFound = true;
                yield return projectPath;
                // An existing explicit project path wins outright, and the default-path search
                // below is skipped.
                yield break;
            }

            projectPath = _projectSource.GetDefaultProjectPath();
            projectPath = GetProductName(projectPath);

            if (File.Exists(projectPath))
                yield return projectPath;

            string projectDir = Path.GetDirectoryName(projectPath);
            // This scan runs whether or not the default file above existed.
            foreach (string path in Directory.EnumerateFiles(projectDir, "*.csproj"))
                yield return path;
        }
    }
}

sealed partial class ItemSource : IPredicateChecker
{
    internal IEnumerable<object> EnumerateItems(object source)
    {
        foreach (object item in GetItems(source))
        {
            if (NodeIterators.TryGetValue(item, out object value))
            {
                yield return value;
            }
            else
            {
                // On the first item with no entry, one Unresolved marker is yielded and the
                // sequence ends, so items a, b, c with b missing yield a's value, then Unresolved.
                yield return Unresolved;
                yield break;
            }
        }
    }
}

sealed partial class JsonChildSource
{
    internal IEnumerable<JsonObject> EnumerateChildObjects()
    {
        JsonObject jo = GetDocument().Root.Object("devenv");
        if (jo == null)
            throw new FormatException("Invalid JSON format");

        // The cast throws InvalidCastException for any property whose value is not an object.
        foreach (JsonProperty i in jo.Properties())
            yield return (JsonObject)i.Value;
    }
}

internal struct JsonProjectUpdater
{
    internal static IEnumerable<string> CombinePath(string path)
    {
        yield return string.Concat(path, "");
    }
}

sealed partial class ResolverSource
{
    internal IEnumerable<TermNameSource> EnumerateResolved(object name, object context)
    {
        // Stops early only when there are no parts and the AlwaysResolve flag is clear.
        if (ResolverRegistry.GetParts().Count == 0 && (ResolverRegistry.GetFlags() & ElementFlags.AlwaysResolve) == 0)
            yield break;

        foreach (ComposablePart part in ResolverRegistry.GetParts())
        {
            TermNameSource resolved = Resolve(part, name, context);
            if (resolved != null)
                yield return resolved;
        }
    }
}

sealed partial class ResourceProvider : ModuleBase
{
    internal IEnumerable<ComposablePart> EnumerateParts()
    {
        foreach (ComposablePart node in pathProvider.GetRoots())
        {
            if (Accepts(node))
                yield return node;

            // Children are checked even if their root was rejected, and only one level deep.
            foreach (ComposablePart child in node.GetChildren())
            {
                if (Accepts(child))
                    yield return child;
            }
        }
    }
}
