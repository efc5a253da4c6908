namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// The newer framework's exception for a switch expression that no case matches, carrying the
	/// value (net48 lacks it).
	/// </summary>
	public sealed class SwitchExpressionException : InvalidOperationException
	{
		public SwitchExpressionException()
			: base("Non-exhaustive switch expression failed to match its input.")
		{
		}

		public SwitchExpressionException(object? unmatchedValue)
			: this()
		{
			UnmatchedValue = unmatchedValue;
		}

		public object? UnmatchedValue { get; }

		public override string Message =>
			UnmatchedValue == null ? base.Message : base.Message + Environment.NewLine + "Unmatched value was " + UnmatchedValue + ".";
	}
}
