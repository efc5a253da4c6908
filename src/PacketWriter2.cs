/*
 * Base for the writers that Create picks from a CompressionMode2. It holds two replaceable lists,
 * which subclasses swap through the protected setters, while the getters return the live lists.
 * WriteTo is a shared helper that copies one StreamResource into a stream. It does this either by
 * archiving a block's external data or by copying the block's opened stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

abstract class PacketWriter2 : IDisposable
{
    IList<NamedValue> m_namedRecords = new List<NamedValue>();
    IList<EntryMetadata> m_blobs = new List<EntryMetadata>();

    protected PacketWriter2() { }

    public static PacketWriter2 Create(Stream stream, CompressionMode2 format)
    {
        if (stream == null)
            throw new ArgumentNullException(StringTable4.Get(-661705973));
        // Bnrs and Sbnrs share one writer type and are told apart by the flag; Xml and LinqXml
        // differ in the same way. Any other value throws.
        switch (format)
        {
            case CompressionMode2.Bnrs:
            case CompressionMode2.Sbnrs:
                return new DeeplyNamedRecordReader(stream, format == CompressionMode2.Sbnrs);
            case CompressionMode2.Debug:
                return new DebugDeeplyNamedRecordStream(stream);
            case CompressionMode2.Xml:
                return new XmlDeeplyNamedRecordStream(stream, false);
            case CompressionMode2.LinqXml:
                return new XmlDeeplyNamedRecordStream(stream, true);
        }
        throw new ArgumentException(StringTable4.Get(-661706053), StringTable4.Get(-661705984));
    }

    public IList<NamedValue> GetDescriptors()
    {
        var self = this;
        return self.m_namedRecords;
    }

    protected void SetDescriptors(IList<NamedValue> value)
    {
        m_namedRecords = value;
    }

    public IList<EntryMetadata> GetAttributes()
    {
        var self = this;
        return self.m_blobs;
    }

    protected void SetAttributes(IList<EntryMetadata> value)
    {
        m_blobs = value;
    }

    public static void WriteTo(StreamResource block, Stream stream)
    {
        // A NonNullValueSource with an external file is archived from its data without opening a
        // stream. One without an external file falls through to the copy below.
        if (block is NonNullValueSource bin)
        {
            if (bin.ExternalFile() != null)
            {
                BinaryArchiveWriter unpacker = new();
                unpacker.SaveData(stream, bin.ExternalData());
                return;
            }
        }
        else if (block == null)
        {
            // A null block writes nothing; null never matches the type test above, so it lands
            // here.
            return;
        }

        var blockStream = block.OpenStream();
        try
        {
            blockStream.CopyTo(stream);
        }
        finally
        {
            // Persistent blocks keep their stream open after the copy; all others are closed, even
            // when CopyTo throws.
            if (!block.IsPersistent())
                blockStream.Close();
        }
    }

    public abstract void Write(byte[] data, int offset, int length);
    public abstract void Write(StreamResource block);
    public abstract void Flush();
    public abstract void Dispose();
}
