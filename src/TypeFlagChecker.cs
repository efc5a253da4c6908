/*
 * Classifies a ScopedItem into a Marker category and tests that category against requested flags.
 * The item is first unwrapped through any chain of IPairSource wrappers. Its type name comes from
 * its text sink when one exists; otherwise its cached path decides, where nineteen listed path
 * strings map to one name and anything else maps to a fallback. The name then selects at most one
 * Marker, and HasFlag reports whether that Marker overlaps the requested mask.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Talrono.FX.Genesis;

internal static class TypeFlagChecker
{
    /// <summary>
    /// Loops until the current item is not an IPairSource. A null result also ends the loop,
    /// because null fails the as-cast, and that null is returned.
    /// </summary>
    public static ScopedItem Unwrap(this ScopedItem item)
    {
        for (; ; )
        {
            IPairSource source = item as IPairSource;
            if (source == null)
            {
                break;
            }
            item = source.__nd5f260604f7d41bc459262c2();
        }
        return item;
    }

    public static bool HasFlag(this ScopedItem item, Marker flags)
    {
        // A null item matches no flags.
        if (item == null)
        {
            return false;
        }
        // Starts as None, so an unrecognized name gives false for any mask.
        Marker kind = Marker.None;
        string typeName;
        ScopedItem unwrapped = item.Unwrap();
        ITextSink sink = unwrapped.__n6dfbe20226196d20abedf0db();
        if (sink != null)
        {
            // The sink's name takes priority; the cached path is read only when there is no sink.
            typeName = sink.__n7dab9e400cc86a60c0d63b41();
        }
        else
        {
            string path = unwrapped.GetCachedPath();
            // A null path falls through to the fallback branch, just like an unlisted path.
            if (path != null &&
                (path == StringTable4.airm(-662213614) ||
                 path == StringTable4.airm(-662020643) ||
                 path == StringTable4.airm(-662231617) ||
                 path == StringTable4.airm(-662231485) ||
                 path == StringTable4.airm(-662020663) ||
                 path == StringTable4.airm(-662020827) ||
                 path == StringTable4.airm(-662231465) ||
                 path == StringTable4.airm(-662414121) ||
                 path == StringTable4.airm(-662259781) ||
                 path == StringTable4.airm(-662020742) ||
                 path == StringTable4.airm(-662020780) ||
                 path == StringTable4.airm(-662414143) ||
                 path == StringTable4.airm(-662213617) ||
                 path == StringTable4.airm(-662231429) ||
                 path == StringTable4.airm(-662020618) ||
                 path == StringTable4.airm(-662020639) ||
                 path == StringTable4.airm(-662231675) ||
                 path == StringTable4.airm(-662231638) ||
                 path == StringTable4.airm(-661685362)))
            {
                // Listed paths receive the same string that the Double branch below tests for, so
                // every listed path classifies as Double.
                typeName = StringTable4.airm(-662225758);
            }
            else
            {
                // Anything else, including a null path, receives the fallback name instead.
                typeName = StringTable4.airm(-661694622);
            }
        }
        // A null name skips classification and leaves kind at None.
        if (typeName != null)
        {
            // The branches are checked in order, and the first match picks exactly one Marker.
            // Names outside every list keep None.
            if (typeName == StringTable4.airm(-662451346) ||
                typeName == StringTable4.airm(-662210659) ||
                typeName == StringTable4.airm(-661694606))
            {
                kind = Marker.Word;
            }
            else if (typeName == StringTable4.airm(-661981319) ||
                     typeName == StringTable4.airm(-662225758))
            {
                kind = Marker.Double;
            }
            else if (typeName == StringTable4.airm(-662238024) ||
                     typeName == StringTable4.airm(-661979869))
            {
                kind = Marker.Integer;
            }
            else if (typeName == StringTable4.airm(-662228171))
            {
                kind = Marker.Char;
            }
            else if (typeName == StringTable4.airm(-662451892))
            {
                kind = Marker.IPV6;
            }
        }
        // Tests for any overlap, not for all bits. For example, flags Word | Double with kind
        // Double gives true, and flags None always gives false.
        return (flags & kind) != Marker.None;
    }
}
