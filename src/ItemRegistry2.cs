/*
 * Keeps two separate stores of TreeNode. One is a by-name index that Register fills and Resolve
 * reads. The other is an ordered list that Add fills and VisitAll walks, passing this registry to
 * each record.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

sealed class ItemRegistry2
{
    readonly IDictionary<string, TreeNode> m_byId = new Dictionary<string, TreeNode>();
    readonly IList<TreeNode> m_allRecords = new List<TreeNode>();

    public ItemRegistry2()
    {
    }

    public void Register(TreeNode settings)
    {
        var self = settings;
        // A node without a name can't be keyed, so it is rejected before any lookup.
        if (self.Name() == null)
            throw new ArgumentException(StringTable4.Get(-661703180));

        // A duplicate name fails with the second node's start and end anchors, and the first
        // registration stays in place.
        if (m_byId.ContainsKey(settings.Name()))
            throw new ConfigurationClassException(
                settings.Start(),
                settings.End(),
                string.Format(CultureInfo.InvariantCulture,
                    StringTable4.Get(-661703237),
                    settings.Name()));

        m_byId.Add(settings.Name(), settings);
    }

    public TreeNode? Resolve(string settingsId, bool allowDbreNodeRecovery, Anchor? thisHandle, Anchor? parentHandle)
    {
        if (m_byId.TryGetValue(settingsId, out var settings)!)
            return settings;

        // On a miss, the flag decides between throwing, with the id and both anchors, and
        // returning null.
        if (allowDbreNodeRecovery)
            throw new DbreNodeRecoveryException(settingsId, thisHandle, parentHandle, string.Format(CultureInfo.InvariantCulture, StringTable4.Get(-661703075), settingsId));

        return null;
    }

    public void Add(TreeNode record)
    {
        var self = this;
        self.m_allRecords.Add(record);
    }

    public void VisitAll()
    {
        // Records must not be added from inside VisitTarget, because enumerating a List that
        // changes throws.
        foreach (var item in m_allRecords)
            item.VisitTarget(this);
    }
}
