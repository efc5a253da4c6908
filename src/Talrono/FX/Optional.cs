namespace Talrono.FX
{
	/// <summary>
	/// A value that may be absent; unlike a null reference, an absent value and a present null differ.
	/// </summary>
	public readonly struct Optional<T>
	{
		readonly T m_Value;

		public Optional(T value)
		{
			m_Value = value;
			HasValue = true;
		}

		public bool HasValue { get; }

		public T GetValueOrDefault() => m_Value;

		public T Value => HasValue ? m_Value : throw new System.InvalidOperationException("The optional value is absent.");

		public static implicit operator Optional<T>(T value) => new Optional<T>(value);
	}
}
