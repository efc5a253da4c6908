/*
 * Module that reports itself applicable only when the imported host has at least one of three
 * references and also one specific type. When applicable, it contributes a PluginExports rule at
 * stage 2000.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

internal sealed class ApplicabilityFilter : ModuleBase
{
    [Import]
    Lazy<IDependencyHost> m_Host;

    public override bool IsApplicable()
    {
        // The Lazy import builds the host on first access to Value, which happens here.
        IDependencyHost host = m_Host.Value;
        if (host.HasReference(StringTable4.Get(-662409774)) ||
            host.HasReference(StringTable4.Get(-662238024)) ||
            host.HasReference(StringTable4.Get(-662228813)))
        {
            if (host.HasType(StringTable4.Get(-662409760)))
                return true;
        }
        return false;
    }

    public override IEnumerable<CacheItem> GetRulesFor(int stage)
    {
        if (stage == 2000)
            return new CacheItem[] { new PluginExports() };
        // Every stage other than 2000 gets null rather than an empty sequence, so callers must
        // handle null.
        return null;
    }
}
