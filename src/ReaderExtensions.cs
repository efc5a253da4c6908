/*
 * Extension helpers for MetadataFileReader. One reads a block by index and parses it as a Table.
 * The others open an AssemblyReader over the embedded PDB block, and Read uses the default open
 * mode.
 */
using System;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
static class ReaderExtensions
{
    public static Table ReadTable(this MetadataFileReader reader, int index)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        var block = reader.GetBlockAt(index);
        // An empty block is treated as a malformed image, and the exception message carries only
        // the index.
        if (block.Length == 0)
            throw new BadImageFormatException(string.Format("{0}", index));

        return Table.Create(new BlobReader(block));
    }

    public static AssemblyReader Read(this MetadataFileReader reader) => reader.Open(OpenMode.Default);

    public static AssemblyReader Open(this MetadataFileReader reader, OpenMode mode)
    {
        if (reader == null)
            throw new ArgumentNullException(nameof(reader));

        var block = reader.GetEmbeddedPdbBlock();
        var assemblyReader = new AssemblyReader(block, mode, reader);
        // BuildKind is set after construction from the reader's metadata reader, so callers get it
        // already filled in.
        assemblyReader.BuildKind = reader.GetMetadataReader();
        return assemblyReader;
    }
}
