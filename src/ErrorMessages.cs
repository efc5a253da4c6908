/// <summary>
/// The messages of the errors the metadata code raises.
/// </summary>
static class ErrorMessages
{
    internal static string InvalidDosSignature() => "The file has no DOS header signature; it is not a PE image.";
    internal static string InvalidPeSignature() => "The file has no PE signature.";
    internal static string InvalidOptionalHeaderMagic() => "The PE optional header has an unknown magic number.";
    internal static string UnsupportedCorHeaderVersion() => "The CLR header version is not supported.";
    internal static string InvalidMetadataSignature() => "The metadata root has no valid signature.";
    internal static string MissingTablesStream() => "The metadata has no tables stream.";
    internal static string EncLogTableNotSupported() => "The edit-and-continue log table is not supported.";
    internal static string EncMapTableNotSupported() => "The edit-and-continue map table is not supported.";
    internal static string UnknownTable() => "The metadata holds an unknown table.";
    internal static string RvaOutsideSections() => "The RVA 0x{0:X} lies outside every section.";
    internal static string UnknownConstantType() => "The constant has an unknown type.";
    internal static string GuidIndexOutOfRange() => "The GUID heap index is out of range.";
    internal static string StringIndexOutOfRange() => "The string heap index is out of range.";
    internal static string UserStringIndexOutOfRange() => "The user string heap index is out of range.";
    internal static string BlobIndexOutOfRange() => "The blob heap index is out of range.";
}
