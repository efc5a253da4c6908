internal sealed partial class FrameBuffer
{
	/// <summary>
	/// Wraps an array of Candidate entries.
	/// </summary>
	private struct EntryBlock
	{
		private FrameBuffer.Candidate[] entries;
	}

	/// <summary>
	/// Two Node2 references, each with its own object array of values.
	/// </summary>
	private sealed class Candidate
	{
		private Node2 first;

		private Node2 second;

		private object[] firstValues;

		private object[] secondValues;
	}

	/// <summary>
	/// Links one Candidate to a context object.
	/// </summary>
	private sealed class EntryContext
	{
		public FrameBuffer.cgm context;

		public FrameBuffer.Candidate entry;
	}

	private SymbolNode3 source;

	private readonly IRandomSource2 guard;

	private int counter;
}
