/*
 * Chooses a FileSourceBase implementation for a path by the ending of its file name, or wraps a
 * FileLocation directly.
 */
using System;

internal static class ResourceOpener
{
    public static FileSourceBase Open(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(StringTable4.airm(-661663863));
        }
        // Endings are compared case-insensitively and checked in order, so the first match
        // decides. An unmatched path raises NotSupportedException with the path in its message.
        if (path.EndsWith(StringTable4.airm(-662445270), StringComparison.OrdinalIgnoreCase))
        {
            return new JsonPropertySource(path);
        }
        if (path.EndsWith(StringTable4.airm(-661663866), StringComparison.OrdinalIgnoreCase))
        {
            return new FileSourceFacade(path);
        }
        throw new NotSupportedException(string.Format(StringTable4.airm(-661663853), path));
    }

    public static FileSourceBase Open(FileLocation location)
    {
        if (location == null)
        {
            throw new ArgumentNullException(StringTable4.airm(-661667764));
        }
        return new FileSourceFacade(location);
    }
}
