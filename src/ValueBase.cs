internal partial class ValueBase : RecordBase2
{
	/// <summary>
	/// Hidden from debugger variable windows; protected, so derived classes can read and update it.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	protected short cachedState;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ValueBase.gtr data;
}
