namespace Talrono.FX.Data.Json
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Converts between .NET values and the JSON text of primitives, and classifies JSON
	/// characters.
	/// </summary>
	public static class JsonConvert
	{
		#region Characters

		/// <summary>
		/// Gets whether the character is JSON whitespace: space, tab, line feed or carriage return.
		/// </summary>
		public static bool IsWhitespaceChar(char ch)
		{
			return ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r';
		}

		/// <summary>
		/// Gets whether every character of the string is JSON whitespace.
		/// </summary>
		public static bool IsWhitespaceString(string s)
		{
			if (s == null)
				return false;
			foreach (char ch in s)
			{
				if (!IsWhitespaceChar(ch))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Gets whether the character opens and closes a string: the double or the single quote.
		/// </summary>
		public static bool IsStringQuoteChar(char ch)
		{
			return ch == '"' || ch == '\'';
		}

		/// <summary>
		/// Gets whether the text is a string in quotes, starting and ending with the same quote.
		/// </summary>
		public static bool IsQuotedString(string s)
		{
			return s != null && s.Length >= 2 && IsStringQuoteChar(s[0]) && s[s.Length - 1] == s[0];
		}

		#endregion

		#region Strings

		/// <summary>
		/// Encodes a string as a JSON string in double quotes.
		/// </summary>
		public static string EncodeString(string s)
		{
			return JsonEscaper.Quote(s);
		}

		/// <summary>
		/// Decodes a JSON string in quotes back to its text.
		/// </summary>
		public static string DecodeString(string s)
		{
			return StringUnquoter.Unquote(s);
		}

		#endregion

		#region To JSON

		/// <summary>
		/// Gives the JSON text of a primitive value: null, a Boolean, a number or a string.
		/// </summary>
		public static string ToString(object value)
		{
			if (value == null)
				return "null";

			string s = value as string;
			if (s != null)
				return EncodeString(s);

			if (value is bool)
				return ToString((bool)value);

			if (value is char)
				return EncodeString(value.ToString());

			if (value is double)
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);

			if (value is float)
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);

			IConvertible convertible = value as IConvertible;
			if (convertible != null && IsNumber(convertible.GetTypeCode()))
				return convertible.ToString(CultureInfo.InvariantCulture);

			throw new ArgumentException(null, "value");
		}

		/// <summary>
		/// Gives the JSON text of an integer.
		/// </summary>
		public static string ToString(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gives the JSON text of a Boolean.
		/// </summary>
		public static string ToString(bool value)
		{
			return value ? "true" : "false";
		}

		static bool IsNumber(TypeCode code)
		{
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}

		#endregion

		#region From JSON

		public static int ToInt32(string s)
		{
			return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gives null for null text or the JSON literal <c>null</c>.
		/// </summary>
		public static int? ToNullableInt32(string s)
		{
			if (IsNull(s))
				return null;
			return ToInt32(s);
		}

		[CLSCompliant(false)]
		public static uint ToUInt32(string s)
		{
			return uint.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		[CLSCompliant(false)]
		public static uint? ToNullableUInt32(string s)
		{
			if (IsNull(s))
				return null;
			return ToUInt32(s);
		}

		public static double ToDouble(string s)
		{
			return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public static double? ToNullableDouble(string s)
		{
			if (IsNull(s))
				return null;
			return ToDouble(s);
		}

		static bool IsNull(string s)
		{
			return s == null || s == "null";
		}

		#endregion
	}
}
