/*
 * Finds existing files in a directory beside the built target of source, and reads identity pairs
 * out of an XML document. GetEntries yields nothing unless atcy is set and source is in the
 * default namespace. ReadPaths supplies the candidate file names that GetEntries probes.
 */
using Talrono.FX;
using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

internal sealed partial class FileLocator2 : ValidatorBase2
{
    static IEnumerable<string> ReadPaths(string name)
    {
        yield return name + StringTable4.airm(-661667517);
        yield return name + StringTable4.airm(-661667504);
        yield return name + StringTable4.airm(-661667457);
        yield return name + StringTable4.airm(-661667582);
    }

    internal IEnumerable<string> GetEntries()
    {
        // Either guard ends the sequence empty instead of throwing.
        if (!atcy)
            yield break;

        if (source.__n5e0fa0e5e995a314cca0a144() != XmlNamespaces.GetDefaultNamespace())
            yield break;

        var builtTargetPath = source.bead;

        // The directory sits beside the built target path; if it is missing, no entries are
        // yielded.
        var logDir = Path.Combine(Path.GetDirectoryName(builtTargetPath), StringTable4.airm(-662455170));
        if (!Directory.Exists(logDir))
            yield break;

        {
            // This fixed file is checked first, before the names derived from the target's file
            // name.
            var s = Path.Combine(logDir, StringTable4.airm(-662447181));
            if (File.Exists(s))
                yield return s;
        }

        var assemblyName = Path.GetFileName(builtTargetPath);

        // Each candidate is the target's file name plus one ReadPaths suffix, and only existing
        // files are yielded, in ReadPaths order.
        foreach (var s in ReadPaths(assemblyName))
        {
            var p = Path.Combine(logDir, s);
            if (File.Exists(p))
                yield return p;
        }
    }

    internal static IEnumerable<(PackageIdentity, XElement)> BuildEntries(jcr document)
    {
        // An element is skipped, not treated as an error, when it has no id or has no assembly
        // name in either place.
        foreach (var e in document.__n5e0fa0e5e995a314cca0a144(StringTable4.airm(-662440064), true))
        {
            if (e.Attribute(StringTable4.airm(-662438045))?.Value is not string id)
                continue;

            // The attribute wins when present, and the child element named in the document's
            // namespace is only the fallback.
            string assemblyName = e.Attribute(StringTable4.airm(-662416320))?.Value
                ?? e.Element(document.__n5e0fa0e5e995a314cca0a144() + StringTable4.airm(-662416320))?.Value;
            if (assemblyName == null)
                continue;

            yield return (new PackageIdentity(id, assemblyName), e);
        }
    }
}
