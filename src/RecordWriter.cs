using System;

/// <summary>
/// Writes the markup records through a CompactWriter (MarkupBinaryWriter, its SchemaResolver and
/// RecordSink).
/// </summary>
internal sealed class RecordWriter : IDisposable
{
	readonly CompactWriter _writer;

	public RecordWriter(CompactWriter writer)
	{
		_writer = writer;
	}

	public CompactWriter Writer()
	{
		return _writer;
	}

	public void WriteRecord(HeaderRecord record)
	{
		record.WriteTo(_writer);
	}

	public void FlushWriter()
	{
		_writer.Flush();
	}

	public void Dispose()
	{
		_writer.Dispose();
	}
}
