/*
 * Wraps one JSON source or target, which is a file path, stream, text reader or text writer
 * depending on which constructor ran, and hands out a TextReader or TextWriter on demand. A stream
 * is wrapped once and its raw field cleared, so the created reader or writer becomes its only
 * handle; a path is opened on first request. The implicit conversions let any of the four be
 * passed where a JsonInput is expected.
 */
using System;
using System.IO;
using System.Text;

sealed class JsonInput : IDisposable
{
    private string m_Path;
    private Stream m_Stream;
    private TextReader m_Reader;
    private TextWriter m_Writer;
    /// <summary>
    /// True only when built from a path, meaning this object opened the file itself.
    /// </summary>
    private readonly bool m_OwnsFile;

    public JsonInput(string path)
    {
        if (path == null)
            throw new ArgumentNullException(StringDecoder.LookupString(-1017168958));
        m_Path = path;
        m_OwnsFile = true;
    }

    public JsonInput(Stream stream)
    {
        if (stream == null)
            throw new ArgumentNullException(StringDecoder.LookupString(-1017168939));
        m_Stream = stream;
    }

    public JsonInput(TextReader reader)
    {
        if (reader == null)
            throw new ArgumentNullException(StringDecoder.LookupString(-1017168936));
        m_Reader = reader;
    }

    public JsonInput(TextWriter writer)
    {
        if (writer == null)
            throw new ArgumentNullException(StringDecoder.LookupString(-1017168989));
        m_Writer = writer;
    }

    public bool OwnsFile()
    {
        return m_OwnsFile;
    }

    public string GetPath()
    {
        return m_Path;
    }

    /// <summary>
    /// Closes whichever of the reader, writer and stream are still held; a stream that was already
    /// wrapped is closed through its reader or writer.
    /// </summary>
    public void CloseStreams()
    {
        if (m_Reader != null)
            m_Reader.Close();
        if (m_Writer != null)
            m_Writer.Close();
        if (m_Stream != null)
            m_Stream.Close();
    }

    /// <summary>
    /// Unlike CloseStreams, this leaves a held writer open.
    /// </summary>
    public void Dispose()
    {
        if (m_Reader != null)
            m_Reader.Dispose();
        if (m_Stream != null)
            m_Stream.Dispose();
    }

    public TextReader GetReader()
    {
        if (m_Reader != null)
            return m_Reader;

        if (m_Stream != null)
        {
            m_Reader = new StreamReader(m_Stream);
            // After this the stream is reachable only through the reader, so a later GetWriter on
            // the same instance finds no source and throws.
            m_Stream = null;
            return m_Reader;
        }

        if (m_Path != null)
        {
            m_Reader = new StreamReader(m_Path);
            return m_Reader;
        }

        throw new InvalidOperationException();
    }

    public TextWriter GetWriter(Encoding encoding)
    {
        if (m_Writer != null)
            return m_Writer;

        if (m_Stream != null)
        {
            m_Writer = CreateStreamWriter(m_Stream, encoding);
            m_Stream = null;
            return m_Writer;
        }

        if (m_Path != null)
        {
            // FileMode.Create creates the file or truncates an existing one, and FileShare.Read
            // lets others read it while it is being written.
            m_Writer = CreateStreamWriter(new FileStream(m_Path, FileMode.Create, FileAccess.Write, FileShare.Read), encoding);
            return m_Writer;
        }

        throw new InvalidOperationException();
    }

    private static StreamWriter CreateStreamWriter(Stream stream, Encoding encoding)
    {
        // A null encoding leaves the choice to the StreamWriter default.
        if (encoding == null)
            return new StreamWriter(stream);
        return new StreamWriter(stream, encoding);
    }

    public static implicit operator JsonInput(string path)
    {
        return new JsonInput(path);
    }

    public static implicit operator JsonInput(Stream stream)
    {
        return new JsonInput(stream);
    }

    public static implicit operator JsonInput(TextReader reader)
    {
        return new JsonInput(reader);
    }

    public static implicit operator JsonInput(TextWriter writer)
    {
        return new JsonInput(writer);
    }
}
