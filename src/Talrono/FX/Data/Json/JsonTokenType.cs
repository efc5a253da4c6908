namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Provides the type of the current node.
	/// </summary>
	public enum JsonTokenType
	{
		/// <summary>
		/// This is a nonexistent value returned when <see cref="JsonReader.JsonTokenType"/>
		/// is called before any read operation is performed.
		/// </summary>
		None,

		/// <summary>
		/// Represents the opening brace that designate the beginning of a JSON object.
		/// </summary>
		BeginObject,

		/// <summary>
		/// Represents the closing brace that designate the ending of a JSON object.
		/// </summary>
		EndObject,

		/// <summary>
		/// Represents the opening square bracket that designate the beginning of a JSON array.
		/// </summary>
		BeginArray,

		/// <summary>
		/// Represents the closing square bracket that designate the ending of a JSON array.
		/// </summary>
		EndArray,

		/// <summary>
		/// Represents the name of the name, value pair in a JSON object.
		/// </summary>
		Name,

		/// <summary>
		/// Represents the name separator that separates the name from the value.
		/// </summary>
		NameSeparator,

		/// <summary>
		/// Represents the value separator that separates multiple JSON values.
		/// </summary>
		ValueSeparator,

		/// <summary>
		/// Represents whitespace.
		/// </summary>
		Whitespace,

		/// <summary>
		/// Represents an inline comment.
		/// </summary>
		InlineComment,

		/// <summary>
		/// Represents a line comment.
		/// </summary>
		LineComment,

		/// <summary>
		/// Represents a primtive JSON value.
		/// </summary>
		Primitive,
	}
}
