using System;
using System.Globalization;

/// <summary>
/// Reads the numbers of a value's text one token at a time (Point3D, Extent): tokens are parted
/// by white space and at most one list separator, which is ';' where the culture's decimal
/// separator is ',' and ',' elsewhere.
/// </summary>
internal sealed class NumberTokenReader
{
	readonly string _text;
	readonly char _separator;
	int _position;
	string _current;
	bool _afterSeparator;

	public NumberTokenReader(string text, IFormatProvider provider)
	{
		_text = text ?? throw new ArgumentNullException(nameof(text));
		_separator = GetNumericListSeparator(provider);
		SkipWhiteSpace();
	}

	/// <summary>
	/// Moves to the next token; false at the end of the text. An empty token (two separators,
	/// or a separator at the start) is a format error.
	/// </summary>
	public bool NextToken()
	{
		_current = null;
		if (_position >= _text.Length)
			return false;

		int start = _position;
		while (_position < _text.Length && !char.IsWhiteSpace(_text[_position]) && _text[_position] != _separator)
			_position++;

		if (_position == start)
			throw new FormatException(ErrorMessages2.InvalidFormat);

		_current = _text.Substring(start, _position - start);

		SkipWhiteSpace();
		_afterSeparator = _position < _text.Length && _text[_position] == _separator;
		if (_afterSeparator)
		{
			_position++;
			SkipWhiteSpace();
		}

		return true;
	}

	public string NextTokenRequired()
	{
		if (!NextToken())
			throw new FormatException(ErrorMessages2.InvalidFormat);

		return _current;
	}

	/// <summary>
	/// Throws unless the text ends after the last token read (a separator left at the end counts
	/// as text left).
	/// </summary>
	public void EnsureEnd()
	{
		if (_position < _text.Length || _afterSeparator)
			throw new FormatException(ErrorMessages2.InvalidFormat);
	}

	public static char GetNumericListSeparator(IFormatProvider provider)
	{
		var format = NumberFormatInfo.GetInstance(provider);
		return format.NumberDecimalSeparator.Length > 0 && format.NumberDecimalSeparator[0] == ',' ? ';' : ',';
	}

	void SkipWhiteSpace()
	{
		while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
			_position++;
	}
}
