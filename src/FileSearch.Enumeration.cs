/*
 * Yields paths of existing files built by joining a file name to each distinct root. A selector
 * such as SuffixSet.SuffixedNames can expand each joined path into several candidates.
 */
using Talrono.FX.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static partial class FileSearch
{
    static IEnumerable<string> FindFiles(IEnumerable<string> roots, string fileName, Func<string, IEnumerable<string>>? fileNameSelector)
    {
        // Roots that are equal under FileSystem.PathComparer are searched only once.
        foreach (var root in roots.Distinct(FileSystem.PathComparer))
        {
            if (root == null)
                continue;

            string combined;
            // Path.Combine may throw ArgumentException for a bad root, which is skipped instead of
            // ending the enumeration.
            try
            {
                combined = Path.Combine(root, fileName);
            }
            catch (ArgumentException)
            {
                continue;
            }

            if (fileNameSelector is { } selector)
            {
                // Each candidate from the selector is checked on its own, so one root can yield
                // several files.
                foreach (var i in selector(combined))
                {
                    if (!File.Exists(i))
                        continue;

                    yield return i;
                }
            }
            else
            {
                if (!File.Exists(combined))
                    continue;

                yield return combined;
            }
        }
    }

    sealed partial class SuffixSet
    {
        public IEnumerable<string> SuffixedNames(string name)
        {
            // The name without a suffix is yielded first, ahead of the suffixed names.
            yield return name;

            foreach (var suffix in suffixes)
                yield return name + suffix;
        }
    }
}
