/*
 * When the host resolves a runtime type for the context and the resolver matches that type against
 * a fixed attribute key, the shared category array is stored under EnumerateBySymbolCategory.
 */
using System.ComponentModel.Composition;

sealed class CompositionMetadataApplier : IRecord4
{
    [Import]
    IDependencyHost _tracker;

    [Import]
    IAttributeResolver _discoveryProvider;

    static readonly string[] _allSymbolCategories = new[] { StringTable4.airm(-662018530) };

    public override void ApplyMetadata(ILicense context)
    {
        var type = _tracker.GetRuntimeType(context);
        // A context without a runtime type is left unchanged.
        if (type != null)
        {
            if (_discoveryProvider.MatchesType((AttributeKey)StringTable4.airm(-662018517), type, MemberLookupFlags.None))
                ((IAnnotated)context).GetSettingsEnvironment()[ExportKind.EnumerateBySymbolCategory] = _allSymbolCategories;
        }
    }
}
