/*
 * Wraps a named byte array as a manifest-resource blob record and writes it out.
 */
using System.IO;

sealed class ResourceEntry4 : RecordWriterBase
{
    readonly BlobRecord blob;

    public ResourceEntry4(string typeName, byte[] value)
    {
        blob = new BlobRecord(BlobRecord.ManifestResourceType, 0, typeName, value);
    }

    /// <summary>
    /// Output comes entirely from the blob's own serializer.
    /// </summary>
    public void WriteTo(int itemIndex, int size, BinaryWriter writer)
    {
        blob.WriteToBinary(writer);
    }
}
