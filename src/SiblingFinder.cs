/*
 * Yields the other items of the source's part that share its traits and whose ayty value equals
 * the source's. A chain of checks on the source and its part must all pass first, and any failed
 * check yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static partial class SiblingFinder {
    internal static IEnumerable<TermNameSource> FindSiblings(TermNameSource source) {
        if (source == null) {
            yield break;
        }
        ComposablePart part = source.adih();
        if (part == null) {
            yield break;
        }
        if (!part.__nd98729d84cfe3245039ef6ad()) {
            yield break;
        }
        if (!((ElementBase2)source).__nebef19520aac59c990bdfe89() || source.atxt().__n64f1967ca3374da9813db756()) {
            yield break;
        }
        // The part must report the flag and hold at least two entries in bhln.
        if (!part.__n40b7b39c419735a87e90985d() || part.bhln().Length < 2) {
            yield break;
        }
        // At least one of the source's strings must start with the table string under ordinal
        // comparison.
        if (!source.atxt().__nfd95550341ef8ba82123c09d().Any((string value) => value.StartsWith(StringTable4.airm(-662259161), StringComparison.Ordinal))) {
            yield break;
        }
        object key = null;
        foreach (TermNameSource candidate in part.bhmb()) {
            if (ReferenceEquals(candidate, source) || !((ElementBase2)candidate).__nebef19520aac59c990bdfe89() || candidate.atxt().__n64f1967ca3374da9813db756() || candidate.__n34062006741d4ac6a61f1204() != source.__n34062006741d4ac6a61f1204() || candidate.atxt().__nfd95550341ef8ba82123c09d() != source.atxt().__nfd95550341ef8ba82123c09d()) {
                continue;
            }
            // The source key is computed once, and only after some candidate passes the filters,
            // so ayty is not called when none do.
            if (key == null) {
                key = SiblingFinder.ayty(source);
            }
            if (SiblingFinder.ayty(candidate).Equals(key)) {
                yield return candidate;
            }
        }
    }
}
