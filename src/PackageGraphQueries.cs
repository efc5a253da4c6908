/*
 * Answers dependency questions over a fixed directed graph of AssemblyReference values that is
 * built once, from parsed StringTable4 entries, when the class is first used. Queries that accept
 * an arbitrary reference first map it to a vertex through Normalize. That vertex is the reference
 * itself if the graph contains it, otherwise the City.bifl vertex with the largest dir not above
 * the reference's dir. Reachability is answered by HasPath from that vertex. The enumerations
 * collect outgoing or incoming connected vertices and pass them through Sort, which orders them
 * topologically by the same graph and breaks ties by din, then v1 and v2 descending.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Talrono.FX;
using Talrono.FX.Linq;
using Talrono.FX.Math.Graphs;

static class PackageGraphQueries
{
    /// <summary>
    /// Set by the static field initializer, so the graph is complete before any query runs; every
    /// later access goes through GetGraph, which returns this same instance.
    /// </summary>
    readonly static IReadOnlyGraph<AssemblyReference> s_Graph = CreateGraph ();

    /// <summary>
    /// The reverse of DependsOn: it asks whether other reaches reference, so the arguments are
    /// swapped when handed to IsReachable.
    /// </summary>
    public static bool IsDependentOn (AssemblyReference reference, AssemblyReference other)
    {
        // Both arguments go through ExceptionPolyfills.ThrowIfNull before any graph lookup,
        // reference first.
        ExceptionPolyfills.ThrowIfNull (reference, nameof (reference));
        ExceptionPolyfills.ThrowIfNull (other, nameof (other));

        return
            IsReachable (other, reference);
    }

    /// <summary>
    /// Asks whether reference reaches other; equal references count as dependent, because
    /// IsReachable returns true for them before touching the graph.
    /// </summary>
    public static bool DependsOn (AssemblyReference reference, AssemblyReference other)
    {
        ExceptionPolyfills.ThrowIfNull (reference, nameof (reference));
        ExceptionPolyfills.ThrowIfNull (other, nameof (other));

        return IsReachable (reference, other);
    }

    /// <summary>
    /// Only source is normalized; target is used exactly as given in both the equality test and
    /// HasPath.
    /// </summary>
    static bool IsReachable (AssemblyReference source, AssemblyReference target)
    {
        if (source == target)
            return true;

        // Example: a source absent from the graph whose best City.bifl match by dir is target
        // itself returns true without consulting HasPath.
        var normalized = Normalize (source);
        // Because && binds tighter than ||, this reads: a normalized vertex must exist, and then
        // either it is a substitute (not source itself) equal to target, or a path runs from it to
        // target. The ReferenceEquals test skips a repeat of the equality check when normalized is
        // source, since source == target was already false.
        return
            normalized is not null &&
            (!ReferenceEquals (normalized, source) && normalized == target || GetGraph ().HasPath (normalized, target));
    }

    public static IEnumerable<AssemblyReference> EnumerateDependencies (AssemblyReference reference)
    {
        ExceptionPolyfills.ThrowIfNull (reference, nameof (reference));

        // Callers treat a null result as no match in the graph.
        var normalized = Normalize (reference);
        // A reference with no matching vertex is returned as its only dependency, without sorting.
        if (normalized is null)
            return new ReadOnlySingleItemList<AssemblyReference> (reference);

        // normalized is prepended before sorting, so it takes part in the topological order along
        // with the vertices connected through outgoing edges.
        var result = Sort (GetGraph ().OutgoingVerticesConnectedWith (normalized).Prepend (normalized));
        // When a substitute vertex was used, the caller's own reference is put in front of the
        // sorted sequence, outside the topological order, so the result still starts with what was
        // asked for.
        if (!ReferenceEquals (reference, normalized))
            result = result.Prepend (reference);
        return result;
    }

    public static IEnumerable<AssemblyReference> EnumerateDependents (AssemblyReference reference)
    {
        ExceptionPolyfills.ThrowIfNull (reference, nameof (reference));

        // Unlike EnumerateDependencies, the reference is not normalized here; it is handed to
        // IncomingVerticesConnectedWith as is and prepended before sorting.
        return Sort (GetGraph ().IncomingVerticesConnectedWith (reference).Prepend (reference));
    }

    /// <summary>
    /// Returns reference itself when it is already a vertex, which keeps ReferenceEquals true in
    /// callers. Otherwise it picks, among vertices whose dit is City.bifl, the one with the
    /// greatest dir not exceeding reference.dir. Example: such vertices with dir 3 and 7 and a
    /// reference with dir 5 give the vertex with dir 3.
    /// </summary>
    static AssemblyReference? Normalize (AssemblyReference reference)
    {
        var vertices = GetGraph ().Vertices;
        if (vertices.Contains (reference))
            return reference;

        return
            vertices
            .Where (b => b.dit == AssemblyReference.City.bifl && b.dir <= reference.dir)
            .MaxBy (b => b.dir);
    }

    /// <summary>
    /// OrderTopologically sets the primary order from the graph; the ThenBy keys only decide
    /// between elements it leaves unordered. Ties are settled by din through the comparer from
    /// AssemblyReference.bimw, then by v1 and v2, both descending.
    /// </summary>
    static IEnumerable<AssemblyReference> Sort (IEnumerable<AssemblyReference> source)
    {
        return
            source.OrderTopologically (GetGraph ())
            .ThenBy (e => e.din, AssemblyReference.bimw ())
            .ThenByDescending (b => b.v1)
            .ThenByDescending (c => c.v2);
    }

    /// <summary>
    /// Exposes the shared graph only through IReadOnlyGraph; every query in this class reads it
    /// through this method.
    /// </summary>
    public static IReadOnlyGraph<AssemblyReference> GetGraph () => s_Graph;

    /// <summary>
    /// Runs once, for s_Graph. Each edge is a tuple of two values parsed by ParsePackage from
    /// StringTable4 entries, and the same entry can appear in several edges, as first or second
    /// element.
    /// </summary>
    static IReadOnlyGraph<AssemblyReference> CreateGraph ()
    {
        var graph = new Graph<AssemblyReference> ();
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673720)), ParsePackage (StringTable4.airm (-661673724))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673712)), ParsePackage (StringTable4.airm (-661673720))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662094036)), ParsePackage (StringTable4.airm (-661673712))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673691)), ParsePackage (StringTable4.airm (-661673712))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673526)), ParsePackage (StringTable4.airm (-662094036))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673526)), ParsePackage (StringTable4.airm (-661673691))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673530)), ParsePackage (StringTable4.airm (-661673691))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673493)), ParsePackage (StringTable4.airm (-661673526))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673493)), ParsePackage (StringTable4.airm (-661673530))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673497)), ParsePackage (StringTable4.airm (-661673530))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662238228)), ParsePackage (StringTable4.airm (-661673493))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662238228)), ParsePackage (StringTable4.airm (-661673497))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673484)), ParsePackage (StringTable4.airm (-661673497))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673576)), ParsePackage (StringTable4.airm (-662238228))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673576)), ParsePackage (StringTable4.airm (-661673484))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662094024)), ParsePackage (StringTable4.airm (-661673576))));
        // The second element here also appears later as the first element of its own edge, so
        // paths can continue through it.
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662094024)), ParsePackage (StringTable4.airm (-661673557))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673538)), ParsePackage (StringTable4.airm (-662094024))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673538)), ParsePackage (StringTable4.airm (-661673399))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673380)), ParsePackage (StringTable4.airm (-661673538))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673361)), ParsePackage (StringTable4.airm (-661673380))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673361)), ParsePackage (StringTable4.airm (-661673349))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673458)), ParsePackage (StringTable4.airm (-661673361))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673458)), ParsePackage (StringTable4.airm (-661673447))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673428)), ParsePackage (StringTable4.airm (-661673458))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673409)), ParsePackage (StringTable4.airm (-661673428))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673269)), ParsePackage (StringTable4.airm (-661673409))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673274)), ParsePackage (StringTable4.airm (-661673269))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673263)), ParsePackage (StringTable4.airm (-661673274))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673235)), ParsePackage (StringTable4.airm (-661673263))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673557)), ParsePackage (StringTable4.airm (-661673224))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673399)), ParsePackage (StringTable4.airm (-661673557))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673349)), ParsePackage (StringTable4.airm (-661673399))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673341)), ParsePackage (StringTable4.airm (-661673349))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662210694)), ParsePackage (StringTable4.airm (-661673341))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662210803)), ParsePackage (StringTable4.airm (-662210694))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673447)), ParsePackage (StringTable4.airm (-662210803))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662094028)), ParsePackage (StringTable4.airm (-661673447))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662210750)), ParsePackage (StringTable4.airm (-662210803))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662210730)), ParsePackage (StringTable4.airm (-662210750))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673322)), ParsePackage (StringTable4.airm (-662210730))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673322)), ParsePackage (StringTable4.airm (-661673447))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662093857)), ParsePackage (StringTable4.airm (-661673322))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662210882)), ParsePackage (StringTable4.airm (-662093857))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662210902)), ParsePackage (StringTable4.airm (-662210882))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-662210902)), ParsePackage (StringTable4.airm (-662094028))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673286)), ParsePackage (StringTable4.airm (-662210902))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673138)), ParsePackage (StringTable4.airm (-661673286))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673127)), ParsePackage (StringTable4.airm (-661673138))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673132)), ParsePackage (StringTable4.airm (-661673127))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673113)), ParsePackage (StringTable4.airm (-661673132))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673102)), ParsePackage (StringTable4.airm (-661673113))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673203)), ParsePackage (StringTable4.airm (-661673102))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673185)), ParsePackage (StringTable4.airm (-662210803))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673183)), ParsePackage (StringTable4.airm (-661673447))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673014)), ParsePackage (StringTable4.airm (-662094028))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673005)), ParsePackage (StringTable4.airm (-662210803))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661672986)), ParsePackage (StringTable4.airm (-661673447))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673079)), ParsePackage (StringTable4.airm (-662094028))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673069)), ParsePackage (StringTable4.airm (-662210803))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661673030)), ParsePackage (StringTable4.airm (-661673447))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661672895)), ParsePackage (StringTable4.airm (-662094028))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661672849)), ParsePackage (StringTable4.airm (-661673557))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661672860)), ParsePackage (StringTable4.airm (-661673399))));
        graph.Edges.Add ((ParsePackage (StringTable4.airm (-661672848)), ParsePackage (StringTable4.airm (-661673341))));
        // The finished mutable Graph is stored in s_Graph under the IReadOnlyGraph type, so
        // queries see it only through that interface.
        return graph;
    }

    /// <summary>
    /// Thin wrapper over AssemblyReference.bine, used for every vertex in CreateGraph; it does no
    /// null check of its own.
    /// </summary>
    internal static AssemblyReference ParsePackage (string value) => AssemblyReference.bine (value);
}
