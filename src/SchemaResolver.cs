/// <summary>
/// Resolves the markup's types and members for the records that MarkupBinaryWriter writes, with
/// the writer's settings for instruction lengths and strings.
/// </summary>
internal sealed class SchemaResolver
{
	readonly BuildContext _context;
	bool _alignInstructionLengths;
	bool _encodeStrings;

	public SchemaResolver(BuildContext context)
	{
		_context = context;
	}

	public RecordWriter Writer { get; set; }

	public void SetAlignInstructionLengths(bool value)
	{
		_alignInstructionLengths = value;
	}

	public void SetEncodeStrings(bool value)
	{
		_encodeStrings = value;
	}
}
