namespace Talrono.FX.Data.Integrity.Checksum
{
	/// <summary>
	/// A CRC-32 algorithm, known by the parameters of its model.
	/// </summary>
	public abstract class Crc32
	{
		protected Crc32(uint polynomial, uint initialValue, bool reflectInput, bool reflectOutput, uint outputXor)
		{
			m_Polynomial = polynomial;
			m_InitialValue = initialValue;
			m_ReflectInput = reflectInput;
			m_ReflectOutput = reflectOutput;
			m_OutputXor = outputXor;
		}

		protected readonly uint m_Polynomial;
		protected readonly uint m_InitialValue;
		protected readonly bool m_ReflectInput;
		protected readonly bool m_ReflectOutput;
		protected readonly uint m_OutputXor;
	}
}
