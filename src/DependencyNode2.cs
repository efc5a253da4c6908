/*
 * Models a named dependency node that holds a required ValueWrapper source, an array of child
 * nodes, an optional flag and an alias. The constructor computes two derived strings once: one
 * from the name and the children's display names, and one from the name and the child count.
 * Change tracking combines three checks: the node's own flag, which only SetAlias sets, the
 * source's dirty state, and a recursive walk through the children.
 */
using System;
using System.Text;

sealed class DependencyNode2 :
    AttributeStore
{
    string name;
    string displayName;
    string version;
    string alias;
    ValueWrapper source;
    DependencyNode2[] children;

    bool isOptional;

    bool hasPendingChanges;

    /// <summary>
    /// Passes null children to the main constructor, so this node gets an empty child array, and
    /// only then records the optional flag.
    /// </summary>
    internal DependencyNode2(string name, ValueWrapper source, bool isOptional) :
        this(name, source, null)
    {
        SetOptional(isOptional);
    }

    internal DependencyNode2(string name, ValueWrapper source, DependencyNode2[] children)
    {
        if (string.IsNullOrEmpty(name))
            throw new ArgumentException(default(string), StringTable4.airm(-662079326));

        SetName(name);

        if (source == null)
            throw new ArgumentNullException(StringTable4.airm(-662079297));

        SetSource(source);

        // A null argument becomes an empty array, so every constructed node has a non-null
        // Children() array.
        SetChildren(children ?? Array.Empty<DependencyNode2>());

        // Reads the children's display names, which their own constructors have already computed,
        // so a tree has to be built bottom-up. For example, name "A" with children displaying "B"
        // and "C(D)" gives "A(B,C(D))".
        SetDisplayName(FormatWithArguments(Name(), Children()));
        SetVersion(FormatWithCount(Name(), Children().Length));
    }

    public string Name()
    {
        return name;
    }

    void SetName(string value)
    {
        name = value;
    }

    public string DisplayName()
    {
        return displayName;
    }

    void SetDisplayName(string value)
    {
        displayName = value;
    }

    public string Version()
    {
        return version;
    }

    void SetVersion(string value)
    {
        version = value;
    }

    public string Alias()
    {
        return alias;
    }

    public void SetAlias(string value)
    {
        alias = value;

        MarkChanged();
    }

    /// <summary>
    /// A null or empty alias falls back to the name, so this always yields a name for the node.
    /// </summary>
    public string ResolvedAlias()
    {
        return string.IsNullOrEmpty(alias) ? Name() : alias;
    }

    public ValueWrapper Source()
    {
        return source;
    }

    void SetSource(ValueWrapper value)
    {
        source = value;
    }

    public DependencyNode2[] Children()
    {
        return children;
    }

    void SetChildren(DependencyNode2[] value)
    {
        children = value;
    }

    public bool HasChildren()
    {
        // The array is never null after construction, but the null check keeps this method safe to
        // call regardless.
        if (Children() == null)
            return false;

        return Children().Length != 0;
    }

    public bool IsOptional()
    {
        return isOptional;
    }

    void SetOptional(bool value)
    {
        isOptional = value;
    }

    void MarkChanged()
    {
        hasPendingChanges = true;
    }

    /// <summary>
    /// Returns as soon as any check is true: first the own flag, then the source's dirty state,
    /// then a depth-first walk through the children. Null child entries are skipped.
    /// </summary>
    public bool HasPendingChanges()
    {
        if (hasPendingChanges)
            return true;

        var source = Source();
        if (source != null && source.IsDirty())
            return true;

        foreach (var i in Children())
        {
            if (i != null)
            {
                if (i.HasPendingChanges())
                    return true;
            }
        }

        return false;
    }

    internal static string FormatWithArguments(string name, DependencyNode2[] arguments)
    {
        // Null or empty arguments give the bare name. If the first entry is null, the count form
        // is used instead of the joined list.
        if (arguments == null || arguments.Length == 0)
            return name;
        if (arguments[0] == null)
            return FormatWithCount(name, arguments.Length);

        var h = new StringBuilder();
        h.Append(name);
        h.Append('(');

        bool first = true;
        foreach (var i in arguments)
        {
            if (first)
            {
                first = false;
            }
            else
            {
                h.Append(',');
            }

            h.Append(i.DisplayName());
        }
        h.Append(')');

        return h.ToString();
    }

    /// <summary>
    /// Returns the name unchanged when it is null or empty or when the count is zero or negative.
    /// Otherwise the name and count go through a table-supplied format string.
    /// </summary>
    internal static string FormatWithCount(string name, int count)
    {
        var result = name;
        if (string.IsNullOrEmpty(result))
            return name;

        if (count <= 0)
            return name;

        return string.Format(StringTable4.airm(-662079308), name, count);
    }
}
