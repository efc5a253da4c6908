using System;

/// <summary>
/// A width and a height (an arc's size in StyleRecord, a native record's extra), read from and
/// written as text by Point3DConverter.
/// </summary>
[Serializable]
internal struct Extent
{
	double _width;
	double _height;

	public Extent(double width, double height)
	{
		_width = width;
		_height = height;
	}

	/// <summary>
	/// Reads "width,height" in the invariant culture; text left after the two numbers is an
	/// error.
	/// </summary>
	public static Extent Parse(string source)
	{
		IFormatProvider provider = UriResolution.GetInvariantCulture();
		var reader = new NumberTokenReader(source, provider);

		var result = new Extent(
			Convert.ToDouble(reader.NextTokenRequired(), provider),
			Convert.ToDouble(reader.NextTokenRequired(), provider));

		reader.EnsureEnd();

		return result;
	}

	public string FormatWith(string format, IFormatProvider provider)
	{
		char separator = NumberTokenReader.GetNumericListSeparator(provider);
		return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}", separator, _width, _height);
	}
}
