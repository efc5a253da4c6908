/*
 * Builds, once per process, a table from attribute type name to every definition registered under
 * that name, and exposes it through one shared instance. GetAttributes does an exact,
 * case-sensitive lookup and yields an empty list on a miss. The static helpers assemble argument
 * and named-argument descriptors whose AttributeOptions carry preset argument kinds, and the
 * nested records hold those descriptors and their values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Provides lookup of attribute information.
/// </summary>
internal sealed partial class AttributeCatalog
{
    #region Lookup

    readonly Dictionary<string, IReadOnlyList<AttributeDefinition>> attributesByName;

    AttributeCatalog()
    {
        // Definitions sharing a name go into one group in their original order, so a name can map
        // to several kinds; ToArray fixes each list before it is stored.
        attributesByName =
            GetAllAttributes()
            .GroupBy(x => x.name, StringComparer.Ordinal)
            .ToDictionary(
                x => x.Key,
                x => (IReadOnlyList<AttributeDefinition>)x.ToArray(),
                StringComparer.Ordinal);
    }

    /// <summary>
    /// The constructor is private, so this static field holds the only instance.
    /// </summary>
    static readonly AttributeCatalog instance = new AttributeCatalog();

    /// <summary>
    /// Returns the shared catalog.
    /// </summary>
    public static AttributeCatalog GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Returns the attribute definitions registered under the specified type name.
    /// </summary>
    /// <param name="name">A type name.</param>
    /// <returns>The definitions if found, otherwise an empty list.</returns>
    public IReadOnlyList<AttributeDefinition> GetAttributes(string name)
    {
        // Dictionary lookup throws ArgumentNullException when name is null.
        if (!attributesByName.TryGetValue(name, out var attributes))
            return [];

        return attributes;
    }

    #endregion

    #region Helper Methods

    static ArgumentSpec CreateArgument(AttributeArgKind kind)
    {
        // Positional argument: only the first kind is set; mode and flag are None and label null.
        return new(new AttributeOptions(kind, AttributeArgKind.None, AttributeArgKind.None, null));
    }

    static AttributeSpec CreateAttribute(
        string name,
        AttributeArgKind targetCode,
        AttributeArgKind kindCode,
        AttributeArgKind modeCode,
        AttributeArgKind flagCode,
        string label)
    {
        return new(name, targetCode, new AttributeOptions(kindCode, modeCode, flagCode, label));
    }

    static AttributeSpec CreateNamed(string name, string label)
    {
        // Named field whose value is an Enum with an Int32 flag, for example CreateNamed(n, l)
        // yields Field, Enum, None, Int32, l.
        return CreateAttribute(name, AttributeArgKind.Field, AttributeArgKind.Enum, AttributeArgKind.None, AttributeArgKind.Int32, label);
    }

    static AttributeSpec CreateWithCode(string name, AttributeArgKind kind)
    {
        // The wrappers below pick Boolean, Int16, Int32, String or Type as the single kind.
        return CreateAttribute(name, AttributeArgKind.Field, kind, AttributeArgKind.None, AttributeArgKind.None, null);
    }

    static AttributeSpec CreateDefault(string name)
    {
        return CreateWithCode(name, AttributeArgKind.Boolean);
    }

    static AttributeSpec CreateShort(string name)
    {
        return CreateWithCode(name, AttributeArgKind.Int16);
    }

    static AttributeSpec CreateWide(string name)
    {
        return CreateWithCode(name, AttributeArgKind.Int32);
    }

    static AttributeSpec CreateTagged(string name)
    {
        return CreateWithCode(name, AttributeArgKind.String);
    }

    static AttributeSpec CreateMarked(string name)
    {
        return CreateWithCode(name, AttributeArgKind.Type);
    }

    #endregion

    public sealed record AttributeOptions(
        AttributeArgKind kindCode,
        AttributeArgKind modeCode,
        AttributeArgKind flagCode,
        string label);

    /// <summary>
    /// parameters and namedArguments default to null rather than empty, so callers must check
    /// before iterating.
    /// </summary>
    public sealed record AttributeDefinition(
        AttributeKind kind,
        string name,
        IEnumerable<AttributeTarget> targets,
        IReadOnlyList<ArgumentSpec> parameters = null,
        IReadOnlyList<AttributeSpec> namedArguments = null)
    {
        public bool isPseudo { get; init; }
    }

    public sealed record ArgumentSpec(AttributeOptions options)
    {
        public ArgumentValue value { get; init; }
    }

    public sealed record ArgumentValue(AttributeOptions options, object rawValue);

    public sealed record AttributeSpec(string name, AttributeArgKind targetCode, AttributeOptions options)
    {
        public ArgumentValue value { get; init; }
    }

    public interface IOrdered : IBlobItem
    {
        int Order();

        void Order(int value);
    }
}
