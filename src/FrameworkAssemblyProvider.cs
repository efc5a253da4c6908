/*
 * Produces lists of AssemblyReference values in two ways: from a fixed table keyed on the current
 * framework's profile, and by merging what the exported selectors return for a given framework.
 * EnumerateBaseAssemblies reads the profile and version through GetFramework() and takes one
 * branch of an ordinal string-comparison chain. That branch either yields a fixed set of
 * references or throws when nothing matches. EnumerateAssemblies walks Selectors in order, drops
 * those whose metadata lists frameworks that exclude the given one, and streams the non-null
 * references each remaining selector returns. Both methods are iterators, so no lookup, selector
 * call or exception happens until the caller starts enumerating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

[Export(typeof(IQueryable))]
[Export]
internal sealed partial class FrameworkAssemblyProvider : IQueryable
{
    /// <summary>
    /// Because the body uses yield, the profile and version are read, and the no-match exception is
    /// thrown, only on the first MoveNext and not when this method is called. Each new enumeration
    /// of the result repeats the whole lookup.
    /// </summary>
    public IEnumerable<AssemblyReference> EnumerateBaseAssemblies()
    {
        // The profile and the version come from separate GetFramework() calls. The error path at
        // the end calls it a third time to get the version for its message.
        string profile = GetFramework().Profile;
        // Only the short path just below uses this version. Every profile branch builds its own
        // fixed Version values instead.
        Version version = GetFramework().GetVersion();

        // A null profile with major version 5 through 7 and minor 0 takes the short path. For
        // example, 6.0 yields one reference at 6.0, while 5.1 or 8.0 fail this test and continue
        // into the profile comparisons below.
        if (profile is null && version.Major is >= 5 and <= 7 && version.Minor == 0)
        {
            // This is the only reference whose version is copied from the framework rather than
            // written as a constant.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), version, StringTable4.GetString(-662457758));
            // yield break ends the sequence here, so a framework that matched the short path never
            // reaches the profile chain or its throw.
            yield break;
        }

        // Each branch compares the profile with one string-table entry using string ==, which is
        // ordinal and case-sensitive. The first match wins and yields its references in the order
        // written, so consumers see them in that order. This branch yields five references, the
        // most any branch yields.
        if (profile == StringTable4.GetString(-662211980))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            // The -662501154 name appears twice here, once with no third argument and once with
            // -662211262. Both are at 4.0, so the two references differ only by that argument.
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0), StringTable4.GetString(-662211262));
            // Only this branch and the -662211481 branch add the -662211242 reference.
            yield return new AssemblyReference(StringTable4.GetString(-662211242), new Version(4, 0), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662212091))
        {
            // Yields the same first four references as the branch above, without the -662211242
            // one.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0), StringTable4.GetString(-662211262));
        }
        else if (profile == StringTable4.GetString(-662212074))
        {
            // The -662232345 reference is absent here. This starts a group of six two-reference
            // branches that pair -662451698 at 4.0, 4.0.3 or 4.5 with -662501154 at 4.0 or 5.0.
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
        }
        else if (profile == StringTable4.GetString(-662212057))
        {
            // Differs from the -662212091 branch only in the -662451698 version, 4.5 instead of
            // 4.0.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0), StringTable4.GetString(-662211262));
        }
        else if (profile == StringTable4.GetString(-662212048))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211903))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            // Version(4, 0, 3) has a build of 3, while Version(4, 0) leaves the build undefined as
            // -1. The first therefore compares greater than and is not equal to the second.
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211886))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211869))
        {
            // Same as the -662212074 branch except that -662501154 is at 5.0 instead of 4.0.
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
        }
        else if (profile == StringTable4.GetString(-662211933))
        {
            // The pairing is -662451698 at 4.0.3 with -662501154 at 4.0. The next branch pairs it
            // with 5.0.
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
        }
        else if (profile == StringTable4.GetString(-662211757))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
        }
        else if (profile == StringTable4.GetString(-662211725))
        {
            // The pairing is -662451698 at 4.5 with -662501154 at 4.0. The next branch pairs it
            // with 5.0, which completes the six combinations.
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
        }
        else if (profile == StringTable4.GetString(-662211853))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
        }
        else if (profile == StringTable4.GetString(-662211837))
        {
            // -662501140 is always built without a third argument, and only at version 8.0 or 8.1.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 1));
        }
        else if (profile == StringTable4.GetString(-662211805))
        {
            // Yields exactly the same two references as the previous branch. The -662211367 branch
            // further down repeats them too.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 1));
        }
        else if (profile == StringTable4.GetString(-662211645))
        {
            // Starts a group of six branches that add -662232345 at 4.5 to the same six pairings
            // of -662451698 and -662501154 seen earlier. This one pairs 4.0 with 4.0.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
        }
        else if (profile == StringTable4.GetString(-662211597))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
        }
        else if (profile == StringTable4.GetString(-662211821))
        {
            // The pairing is -662451698 at 4.0.3 with -662501154 at 4.0. The next branch uses 5.0.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
        }
        else if (profile == StringTable4.GetString(-662211789))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
        }
        else if (profile == StringTable4.GetString(-662211965))
        {
            // Both references carry version 4.5.1 together with the -662457758 argument.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5, 1), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211629))
        {
            // The pairing is -662451698 at 4.5 with -662501154 at 4.0. The next branch uses 5.0.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
        }
        else if (profile == StringTable4.GetString(-662211709))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
        }
        else if (profile == StringTable4.GetString(-662211741))
        {
            // This pair has no -662232345 reference, and the next branch adds one at 4.5.
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211917))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211949))
        {
            // This is the only profile branch that yields a single reference.
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 1));
        }
        else if (profile == StringTable4.GetString(-662211773))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            // The duplicated -662501154 reference uses -662211229 here instead of -662211262. Only
            // this branch and the next two use that argument.
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0), StringTable4.GetString(-662211229));
        }
        else if (profile == StringTable4.GetString(-662211693))
        {
            // Same as the -662212091 branch except that -662451698 is at 4.0.3.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0), StringTable4.GetString(-662211262));
        }
        else if (profile == StringTable4.GetString(-662211613))
        {
            // Same as the -662211773 branch except that -662451698 is at 4.0.3. The next branch
            // raises it to 4.5.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0), StringTable4.GetString(-662211229));
        }
        else if (profile == StringTable4.GetString(-662211677))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0), StringTable4.GetString(-662211229));
        }
        else if (profile == StringTable4.GetString(-662211504))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            // -662210256 is always built with version 8.1 and the -662457758 argument.
            yield return new AssemblyReference(StringTable4.GetString(-662210256), new Version(8, 1), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211481))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0), StringTable4.GetString(-662211262));
            // Same as the -662211980 branch except that -662451698 is at 4.0.3.
            yield return new AssemblyReference(StringTable4.GetString(-662211242), new Version(4, 0), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211579))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            // From here, several branches end with -662501140 at 8.0 after the -662232345 and
            // -662451698 references.
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211525))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211382))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211466))
        {
            // The order differs from the similar branches: -662451698 comes before -662232345.
            // Callers that rely on position would therefore see a different first element.
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 1));
        }
        else if (profile == StringTable4.GetString(-662211662))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(4, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211367))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 1));
        }
        else if (profile == StringTable4.GetString(-662211352))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211442))
        {
            // These four branches end with -662210256 at 8.1, after -662501154 at 5.0 where that
            // reference is present.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662210256), new Version(8, 1), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211412))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662210256), new Version(8, 1), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211427))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662210256), new Version(8, 1), StringTable4.GetString(-662457758));
        }
        else if (profile == StringTable4.GetString(-662211405))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662210256), new Version(8, 1), StringTable4.GetString(-662457758));
            // -662210256 is yielded before -662501140 here and in the three five-reference
            // branches below.
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211329))
        {
            // This group of three yields five references each and differs only in the -662451698
            // version: 4.0 here, 4.0.3 next, then 4.5.
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662210256), new Version(8, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211564))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 0, 3), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662210256), new Version(8, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else if (profile == StringTable4.GetString(-662211519))
        {
            yield return new AssemblyReference(StringTable4.GetString(-662232345), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662451698), new Version(4, 5), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501154), new Version(5, 0));
            yield return new AssemblyReference(StringTable4.GetString(-662210256), new Version(8, 1), StringTable4.GetString(-662457758));
            yield return new AssemblyReference(StringTable4.GetString(-662501140), new Version(8, 0));
        }
        else
        {
            // An unmatched profile throws a plain Exception when enumeration reaches this point.
            // Nothing has been yielded on this path, so the caller sees the exception on its first
            // MoveNext. The message is formatted from the profile and a freshly read version.
            throw new Exception(string.Format(StringTable4.GetString(-662211210), profile, GetFramework().GetVersion()));
        }
    }

    /// <summary>
    /// Merges references from every selector whose framework filter admits the given framework, in
    /// Selectors order, skipping null sequences and null items. Each selector's Select runs only
    /// when enumeration reaches it, so a caller that stops early leaves later selectors uncalled.
    /// It never calls GetFramework(): the filter and each Select receive the framework argument.
    /// </summary>
    public IEnumerable<AssemblyReference> EnumerateAssemblies(FrameworkInfo framework)
    {
        foreach (var selector in Selectors)
        {
            // A selector is skipped only when its metadata has the -662211278 key, the value is a
            // string, and no ';'-separated entry equals framework.GetIdentifier() exactly. A
            // missing key or a non-string value lets the selector apply to every framework. For
            // example, "x;y" with identifier "y" passes, but "x; y" does not, because Split keeps
            // the space and StringComparer.Ordinal compares case and whitespace exactly.
            if (selector.Metadata.TryGetValue(StringTable4.GetString(-662211278), out object value) &&
                value is string frameworks &&
                !frameworks.Split(';').Contains(framework.GetIdentifier(), StringComparer.Ordinal))
            {
                // The continue happens before selector.Value is read, so a filtered-out selector's
                // Value is never accessed.
                continue;
            }

            // Select receives the caller's framework. A null return is treated as no references
            // rather than an error.
            var references = selector.Value.Select(framework);
            if (references == null)
                continue;

            // Null elements are dropped one by one, so a null does not stop the remaining
            // references from this selector or from later ones.
            foreach (var reference in references)
            {
                if (reference != null)
                    yield return reference;
            }
        }
    }
}
