/*
 * Memoizes DetectAttachment per assembly key. Base detection runs once per key, with keys matched
 * by NameComparer.Simple, and later calls return the stored result. Subclasses can seed entries
 * through AddToCache.
 */
using System.Collections.Generic;

class CachingResolver : TrackingAnalyzerBase
{
    readonly Dictionary<AssemblyInfo, ServiceContext2> _attachDetectionCache = new Dictionary<AssemblyInfo, ServiceContext2>(NameComparer.Simple());

    public override ServiceContext2 DetectAttachment(AssemblyInfo key)
    {
        if (!_attachDetectionCache.TryGetValue(key, out var value))
        {
            value = base.DetectAttachment(key);
            _attachDetectionCache[key] = value;
        }

        return value;
    }

    protected void AddToCache(ServiceContext2 item)
    {
        var typeKey = item.GetHost().GetKey();
        // An existing entry is kept, so seeding never replaces a result that is already stored.
        if (!_attachDetectionCache.ContainsKey(typeKey))
        {
            _attachDetectionCache[typeKey] = item;
        }
    }
}
