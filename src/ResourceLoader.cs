/*
 * Answers the runtime's manifest-resource resolve requests on behalf of the assembly that contains
 * this class. Once HookResourceResolve subscribes OnResourceResolve to the app domain's
 * ResourceResolve event, each request from that assembly builds a name-to-entry map on first use,
 * under a lock, and the matching entry supplies the assembly. Requests from any other assembly, or
 * for names absent from the map, return null, which leaves the runtime's usual handling in place.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

static partial class ResourceLoader
{
    static readonly Assembly s_ExecutingAssembly;

    static ResourceLoader()
    {
        s_ExecutingAssembly = typeof(ResourceLoader).Assembly;
    }

    #region API

    internal static void HookResourceResolve()
    {
        AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
    }

    #endregion

    #region Implementation

    static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
    {
        if (!ReferenceEquals(args.RequestingAssembly, s_ExecutingAssembly))
            // Request was not sent by executing assembly, reject it.
            return null;

        LazyInitializeResourceMap();

        if (!s_ResourceMap.TryGetValue(args.Name, out var res))
            return null;

        return res.ResolveAssembly();
    }

    /// <summary>
    /// Uses double-checked locking. The volatile field lets later callers skip the lock once the
    /// map is published, and the inner check stops two threads that both saw null from building the
    /// map twice.
    /// </summary>
    static void LazyInitializeResourceMap()
    {
        if (s_ResourceMap == null)
        {
            lock (s_ExecutingAssembly)
            {
                if (s_ResourceMap == null)
                {
                    string mapData = StringDecoder.Decode(1979807963);

                    var map = new Dictionary<string, ResourceEntry>(1, StringComparer.Ordinal);

                    // Entries are split on colons. Within an entry, the first bar-separated name
                    // is the assembly name and each later name maps to that one shared entry. A
                    // resource name listed twice makes Dictionary.Add throw.
                    foreach (var entry in mapData.Split(':'))
                    {
                        var names = entry.Split('|');
                        var descriptor = new ResourceEntry(names[0]);
                        for (int i = 1; i != names.Length; ++i)
                        {
                            string name = names[i];
                            map.Add(name, descriptor);
                        }
                    }

                    // The field is set only after the map is complete, so a reader never sees a
                    // partly filled dictionary.
                    s_ResourceMap = map;
                }
            }
        }
    }

    static volatile Dictionary<string, ResourceEntry> s_ResourceMap;

    sealed partial class ResourceEntry
    {
        readonly string m_AssemblyName;
        volatile Assembly m_Assembly;

        /// <summary>
        /// Initializes a resource entry.
        /// </summary>
        /// <param name="name">The name of the resource.</param>
        internal ResourceEntry(string name)
        {
            m_AssemblyName = name;
        }
    }

    #endregion
}
