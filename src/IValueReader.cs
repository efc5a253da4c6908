/// <summary>
/// Provides a reader of values.
/// </summary>
interface IValueReaderSource
{
	IValueReader GetValueReader ();
}

/// <summary>
/// Provides a reader of typed values.
/// </summary>
interface ITypedValueReaderSource<T> : IValueReaderSource
{
	/// <summary>
	/// This hides the base member so that callers get the typed reader; implementations must supply
	/// both.
	/// </summary>
	new ITypedValueReader<T> GetValueReader ();
}

/// <summary>
/// Represents a forward-only reader of values.
/// </summary>
interface IValueReader
{
	bool HasValue ();
	object GetValue ();
	void Advance ();
}

/// <summary>
/// Represents a forward-only reader of typed values.
/// </summary>
interface ITypedValueReader<T> : IValueReader, IResettable
{
	/// <summary>
	/// This hides the untyped GetValue; callers holding IValueReader still get the value as object.
	/// </summary>
	new T GetValue ();
}
