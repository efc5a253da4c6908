/// <summary>
/// Takes the listing records of MarkupBinaryWriter in order and, while enabled, writes each through
/// the RecordWriter: its kind, then its line number, line position and depth as packed integers.
/// </summary>
internal sealed class RecordSink
{
	readonly RecordWriter _writer;
	readonly SchemaResolver _schemaResolver;
	readonly BuildContext _context;
	bool _enabled;
	bool _alignInstructionLengths;
	bool _omitInfrastructure;

	public RecordSink(RecordWriter writer, SchemaResolver schemaResolver, BuildContext context)
	{
		_writer = writer;
		_schemaResolver = schemaResolver;
		_context = context;
	}

	public void SetEnabled(bool value)
	{
		_enabled = value;
	}

	public void SetAlignInstructionLengths(bool value)
	{
		_alignInstructionLengths = value;
	}

	public void SetOmitInfrastructure(bool value)
	{
		_omitInfrastructure = value;
	}

	public void Write(BaseDescriptor record)
	{
		if (!_enabled)
			return;

		var writer = _writer.Writer();
		writer.Write((byte)record.Kind());
		writer.WritePackedInt(record.LineNumber());
		writer.WritePackedInt(record.LinePosition());
		writer.WritePackedInt(record.Depth());
	}
}
