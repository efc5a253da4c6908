using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

internal sealed partial class XmlFileMerger
{
    /// <summary>
    /// Merges the XML documents that accompany the referenced items into a single document.
    /// </summary>
    /// <param name="job">Merge job.</param>
    /// <exception cref="IOException">
    /// An I/O error occurs.
    /// </exception>
    /// <exception cref="XmlException">
    /// There is a load or parse error in an XML document.
    /// </exception>
    /// <exception cref="UnauthorizedAccessException">
    /// The caller does not have permission to access the documents. 
    /// </exception>
    internal static void Merge(MergeJob job)
    {
        List<ReferenceTable2> references = job.GetReferences();

        // The delegates are created on the first call and kept in static fields for reuse by later
        // merges.
        if (DelegateCache.selector == null)
            DelegateCache.selector = DelegateCache.Instance.Project;
        if (DelegateCache.filter == null)
            DelegateCache.filter = DelegateCache.Instance.Filter;

        string[] paths = references.Select(DelegateCache.selector).Where(DelegateCache.filter).ToArray();

        string lastKnownParsedFilePath = job.GetOutputPath();
        List<string> filesCollector = new List<string>();

        foreach (string x in paths)
        {
            // Each data file is the item path plus a fixed suffix, and the output uses the same
            // suffix.
            string fileToBeNuked = x + StringTable4.Get(-662465364);

            if (File.Exists(fileToBeNuked))
            {
                var doc = new XmlDocument();
                // External resources are not resolved. This load only checks that the file parses,
                // and a file failing with XmlException is skipped instead of aborting the merge.
                doc.XmlResolver = null;
                try
                {
                    doc.Load(fileToBeNuked);
                }
                catch (XmlException)
                {
                    doc = null;
                }

                if (doc is not null)
                    filesCollector.Add(fileToBeNuked);
            }
        }

        // No output is written when no readable data file exists.
        if (filesCollector.Count == 0)
            return;

        // The first readable file is the base. The rest are merged into it in reference order.
        string findFirst = filesCollector[0];

        var firstFile = new DataSet();
        firstFile.ReadXml(findFirst);

        filesCollector.Remove(findFirst);

        foreach (string f in filesCollector)
        {
            var ds = new DataSet();
            ds.ReadXml(f);
            firstFile.Merge(ds);
        }

        // The merged result is written beside the output path with the same suffix.
        firstFile.WriteXml(lastKnownParsedFilePath + StringTable4.Get(-662465364));
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        public static Func<ReferenceTable2, string> selector;
        public static Func<string, bool> filter;
        public static readonly DelegateCache Instance = new DelegateCache();
    }
}
