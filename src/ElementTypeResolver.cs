/*
 * Works out an ElementKind for a type definition. The base type must be a TypeRef or TypeDef whose
 * namespace and name equal two fixed table strings. The kind then comes from the signature of the
 * first non-static field that passes the bfbp check and yields a compressed value. Every other
 * case gives ElementKind.None.
 */
#nullable enable
using System;

internal static class ElementTypeResolver
{
    public static ElementKind ResolveKind(TypeHandle type, AssemblyReader reader)
    {
        var definition = VisitorExtensions.Accept(type, reader);
        Token2 baseType = definition.bevp();
        if (baseType.blky())
            return ElementKind.None;

        string? ns;
        string? name;
        // Only the two token kinds below can supply a namespace and name, so every other kind of
        // base type ends the search.
        switch (baseType.blkx())
        {
            case ErrorCode.TypeRef:
                var reference = VisitorExtensions.Accept((ValueKey)baseType, reader);
                ns = reference.bgfw().GetStringOrNull(reader);
                name = reference.vbh().GetStringOrNull(reader);
                break;

            case ErrorCode.TypeDef:
                var baseDefinition = VisitorExtensions.Accept((TypeHandle)baseType, reader);
                ns = baseDefinition.bevn().GetStringOrNull(reader);
                name = baseDefinition.odk().GetStringOrNull(reader);
                break;

            default:
                return ElementKind.None;
        }

        if (!string.Equals(ns, StringTable4.airm(-662110932), StringComparison.Ordinal) ||
            !string.Equals(name, StringTable4.airm(-662457626), StringComparison.Ordinal))
        {
            return ElementKind.None;
        }

        // The using block disposes the enumerator even when a field returns early from inside the
        // loop.
        using (var fields = definition.bevs().amsu())
        {
            while (fields.MoveNext())
            {
                FieldRecord field = VisitorExtensions.Accept(fields.Current, reader);
                if ((field.blkg() & ArgumentKind.Static) == ArgumentKind.Static)
                    continue;

                BlobReader signature = VisitorExtensions.AcceptBytes(field.blkh(), reader);
                if (signature.bfbp() < 2)
                    continue;

                // The reader is advanced once before the compressed read, so the value is taken
                // from after the first position rather than at it.
                signature++;
                if (ByteReaderExtensions.TryReadCompressed(ref signature, out int value))
                    return (ElementKind)(byte)value;
            }
        }

        return ElementKind.None;
    }

    /// <summary>
    /// A blob for which bhoa is true becomes null, and the ordinal comparisons then fail, so the
    /// result is None instead of an exception.
    /// </summary>
    private static string? GetStringOrNull(this Blob2 value, AssemblyReader reader)
    {
        if (value.bhoa())
            return null;
        return reader.ukq(value);
    }
}
