/*
 * Holds a color as linear float channels and 8-bit sRGB channels. Its factory methods fill both
 * views and convert between them with the sRGB transfer curve, or they keep alpha plus raw values
 * tied to a color profile URI. FormatValue picks one of three text layouts, depending on whether a
 * profile is set and whether a format string is given, and the ToString overloads route into it.
 * The XAML type class adds an element node and an explicit CLR type to the base type model, and
 * the CLR type takes precedence over the base lookups. It finds a content property by reading
 * attribute metadata up the base type chain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xaml;

[TypeConverter(typeof(BavConverter))]
internal struct ColorValue : IFormattable
{
	/// <summary>
	/// Set only by FromProfile. When it is not null, FormatValue uses the profile layout and reads
	/// only linear alpha and the profile values.
	/// </summary>
	private Uri profileUri;

	/// <summary>
	/// Holds a copy made element by element, so later writes to the caller's array do not reach
	/// this color.
	/// </summary>
	private float[] profileValues;

	/// <summary>
	/// Linear-light channels. Alpha is stored here as given, without clamping, so it can lie
	/// outside 0..1.
	/// </summary>
	private LinearColorChannels linear;

	/// <summary>
	/// 8-bit sRGB channels. FromProfile fills only Alpha, so the color bytes stay zero for profile
	/// colors.
	/// </summary>
	private SrgbChannels srgb;

	/// <summary>
	/// Set to true only by FromFloats. ToString then passes a fixed format, so the linear floats
	/// are printed instead of the bytes.
	/// </summary>
	private bool isFromFloats;

	/// <summary>
	/// Only alpha is converted here; no RGB is derived from the profile values. Example: alpha 1.5
	/// stays 1.5 in linear.Alpha but is clamped to 1 and stored as byte 255.
	/// </summary>
	public static ColorValue FromProfile(float alpha, float[] values, Uri profile)
	{
		if (values == null)
		{
			throw new ArgumentException(StringTable4.Get(-661697719));
		}
		if (profile == null)
		{
			throw new ArgumentNullException(StringTable4.Get(-661697724));
		}
		ColorValue color = default(ColorValue);
		color.profileUri = profile;
		int count = values.GetLength(0);
		color.profileValues = new float[count];
		for (int i = 0; i < count; i++)
		{
			color.profileValues[i] = values[i];
		}
		color.isFromFloats = false;
		color.linear.Alpha = alpha;
		if (alpha < 0f)
		{
			alpha = 0f;
		}
		else if (alpha > 1f)
		{
			alpha = 1f;
		}
		// Adding 0.5 before the truncating cast rounds to the nearest byte: alpha 0.5 gives 127.5
		// + 0.5 = 128.
		color.srgb.Alpha = (byte)(alpha * 255f + 0.5f);
		return color;
	}

	/// <summary>
	/// Alpha comes from the top byte and blue from the low byte. For 0x80FF0000 this gives alpha
	/// 128, red 255, green 0 and blue 0, then linear alpha 128/255 ≈ 0.502 and linear red 1.
	/// </summary>
	public static ColorValue FromPacked(uint argb)
	{
		ColorValue color = default(ColorValue);
		color.srgb.Alpha = (byte)((argb & 0xFF000000u) >> 24);
		color.srgb.Red = (byte)((argb & 0x00FF0000u) >> 16);
		color.srgb.Green = (byte)((argb & 0x0000FF00u) >> 8);
		color.srgb.Blue = (byte)argb;
		color.linear.Alpha = color.srgb.Alpha / 255f;
		color.linear.Red = ToLinear(color.srgb.Red);
		color.linear.Green = ToLinear(color.srgb.Green);
		color.linear.Blue = ToLinear(color.srgb.Blue);
		color.profileUri = null;
		color.isFromFloats = false;
		return color;
	}

	/// <summary>
	/// The linear channels keep the given values unclamped. ToSrgb clamps each one when deriving
	/// bytes, so red -0.2 stores byte 0 and red 1.3 stores 255.
	/// </summary>
	public static ColorValue FromFloats(float alpha, float red, float green, float blue)
	{
		ColorValue color = default(ColorValue);
		color.linear.Red = red;
		color.linear.Green = green;
		color.linear.Blue = blue;
		color.linear.Alpha = alpha;
		if (alpha < 0f)
		{
			alpha = 0f;
		}
		else if (alpha > 1f)
		{
			alpha = 1f;
		}
		color.srgb.Alpha = (byte)(alpha * 255f + 0.5f);
		color.srgb.Red = ToSrgb(color.linear.Red);
		color.srgb.Green = ToSrgb(color.linear.Green);
		color.srgb.Blue = ToSrgb(color.linear.Blue);
		color.profileUri = null;
		color.isFromFloats = true;
		return color;
	}

	/// <summary>
	/// The color bytes go to linear and back through ToSrgb instead of being stored directly, so
	/// srgb holds the round-tripped value of each byte. Alpha is stored as given.
	/// </summary>
	public static ColorValue FromBytes(byte alpha, byte red, byte green, byte blue)
	{
		ColorValue color = default(ColorValue);
		color.linear.Alpha = alpha / 255f;
		color.linear.Red = ToLinear(red);
		color.linear.Green = ToLinear(green);
		color.linear.Blue = ToLinear(blue);
		color.profileUri = null;
		color.srgb.Alpha = alpha;
		color.srgb.Red = ToSrgb(color.linear.Red);
		color.srgb.Green = ToSrgb(color.linear.Green);
		color.srgb.Blue = ToSrgb(color.linear.Blue);
		color.isFromFloats = false;
		return color;
	}

	public static ColorValue FromRgb(byte red, byte green, byte blue)
	{
		return FromBytes(255, red, green, blue);
	}

	/// <summary>
	/// Colors from FromFloats print their linear floats with a fixed format. All others pass null,
	/// which selects the byte layout when no profile is set.
	/// </summary>
	public override string ToString()
	{
		string format = isFromFloats ? StringTable4.Get(-662414062) : null;
		return FormatValue(format, null);
	}

	public string ToString3(IFormatProvider provider)
	{
		string format = isFromFloats ? StringTable4.Get(-662414062) : null;
		return FormatValue(format, provider);
	}

	string IFormattable.ToString(string format, IFormatProvider provider)
	{
		return FormatValue(format, provider);
	}

	/// <summary>
	/// Three layouts are possible. With no profile and no format, it writes the four sRGB bytes.
	/// With no profile and a format, it writes the four linear floats, splicing the format into
	/// every placeholder and passing the list separator as argument 0. With a profile, it writes
	/// the URI, then linear alpha and each profile value, and any format from the caller is
	/// replaced.
	/// </summary>
	public string FormatValue(string format, IFormatProvider provider)
	{
		if (profileUri == null)
		{
			if (format == null)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendFormat(provider, StringTable4.Get(-661697711), srgb.Alpha);
				builder.AppendFormat(provider, StringTable4.Get(-661697693), srgb.Red);
				builder.AppendFormat(provider, StringTable4.Get(-661697693), srgb.Green);
				builder.AppendFormat(provider, StringTable4.Get(-661697693), srgb.Blue);
				return builder.ToString();
			}
			char separator = NumberTokenReader.GetNumericListSeparator(provider);
			return string.Format(provider, StringTable4.Get(-661697666) + format + StringTable4.Get(-661697783) + format + StringTable4.Get(-661697788) + format + StringTable4.Get(-661697771) + format + StringTable4.Get(-662491206), separator, linear.Alpha, linear.Red, linear.Green, linear.Blue);
		}
		char listSeparator = NumberTokenReader.GetNumericListSeparator(provider);
		format = StringTable4.Get(-662414062);
		// The URI is rebuilt from its unescaped serialized form, keeping absolute or relative
		// kind, and then escaped again. This makes the written URI escaped the same way whatever
		// form it was created with.
		Uri uri = new Uri(profileUri.GetComponents(UriComponents.SerializationInfoString, UriFormat.SafeUnescaped), profileUri.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
		string escapedUri = uri.GetComponents(UriComponents.SerializationInfoString, UriFormat.UriEscaped);
		StringBuilder result = new StringBuilder();
		result.AppendFormat(provider, StringTable4.Get(-661697754), StringTable4.Get(-661697744), escapedUri);
		result.AppendFormat(provider, StringTable4.Get(-661697596) + format + StringTable4.Get(-661697582), listSeparator, linear.Alpha);
		// The separator goes only between values: three values get a separator after the first and
		// the second, but not after the third.
		for (int i = 0; i < profileValues.GetLength(0); i++)
		{
			result.AppendFormat(provider, StringTable4.Get(-661697553) + format + StringTable4.Get(-662491206), profileValues[i]);
			if (i < profileValues.GetLength(0) - 1)
			{
				result.AppendFormat(provider, StringTable4.Get(-662101449), listSeparator);
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// The byte is scaled to 0..1. Values up to 0.04045 use the linear segment and larger ones use
	/// the 2.4 power curve. Example: byte 10 gives 0.0392, which is below 0.04045, so the result is
	/// 0.0392/12.92 ≈ 0.00304. Bytes 0 and 255 return exactly 0 and 1.
	/// </summary>
	private static float ToLinear(byte channel)
	{
		float value = channel / 255f;
		if (!(value > 0.0))
		{
			return 0f;
		}
		if (value <= 0.04045)
		{
			return value / 12.92f;
		}
		if (value < 1f)
		{
			return (float)Math.Pow((value + 0.055) / 1.055, 2.4);
		}
		return 1f;
	}

	/// <summary>
	/// This is the inverse of ToLinear, rounded to the nearest byte. The test is written as !(value
	/// &gt; 0), so NaN, zero and negatives all give 0, and values at or above 1 give 255. Example:
	/// 0.5 gives 1.055 × 0.5^(1/2.4) − 0.055 ≈ 0.7354, and 0.7354 × 255 + 0.5 truncates to 188.
	/// </summary>
	private static byte ToSrgb(float value)
	{
		if (!(value > 0.0))
		{
			return 0;
		}
		if (value <= 0.0031308)
		{
			return (byte)(255f * value * 12.92f + 0.5f);
		}
		if (value < 1.0)
		{
			return (byte)(255f * (1.055f * (float)Math.Pow(value, 0.4166666666666667) - 0.055f) + 0.5f);
		}
		return 255;
	}

	private struct LinearColorChannels
	{
		public float Alpha;

		public float Red;

		public float Green;

		public float Blue;
	}

	private struct SrgbChannels
	{
		public byte Alpha;

		public byte Red;

		public byte Green;

		public byte Blue;
	}
}

internal partial class CustomXamlType : XamlType
{
	/// <summary>
	/// Held for callers through the ElementNode accessor pair; it plays no part in the type lookups
	/// below.
	/// </summary>
	private ElementNode element;

	/// <summary>
	/// When set, it replaces the underlying type lookup and makes the type count as known.
	/// </summary>
	private Type clrType;

	/// <summary>
	/// Null leaves the markup-extension answer to the base lookup; true or false overrides it.
	/// </summary>
	private bool? markupExtension;

	public ElementNode ElementNode()
	{
		return element;
	}

	public void ElementNode(ElementNode value)
	{
		element = value;
	}

	public Type ClrType()
	{
		return clrType;
	}

	public void ClrType(Type value)
	{
		clrType = value;
	}

	/// <summary>
	/// Namespaces from the custom schema context come first, then the base ones. Distinct drops
	/// repeats and keeps first-occurrence order, and the result is a read-only list. Any other
	/// schema context gets the base list unchanged.
	/// </summary>
	public override IList<string> GetXamlNamespaces()
	{
		SchemaContext context = base.SchemaContext as SchemaContext;
		if (context == null)
		{
			return base.GetXamlNamespaces();
		}
		return Enumerable.Distinct(Enumerable.Concat(context.GetXamlNamespaces(this), base.GetXamlNamespaces())).ToList().AsReadOnly();
	}

	protected override bool LookupIsMarkupExtension()
	{
		if (MarkupExtension().HasValue)
		{
			return MarkupExtension().Value;
		}
		return base.LookupIsMarkupExtension();
	}

	/// <summary>
	/// Walks this type and then its base chain. At the first level where both this level's CLR type
	/// and the target's CLR type are known, reflection decides and the walk stops. Otherwise,
	/// reaching a level that is the same object as the target gives true. A null target, or the end
	/// of the chain, gives false.
	/// </summary>
	public override bool CanAssignTo(XamlType xamlType)
	{
		if ((object)xamlType != null)
		{
			Type type = xamlType.UnderlyingType;
			XamlType current = this;
			do
			{
				Type type2 = current.UnderlyingType;
				if (type != null && type2 != null)
				{
					// A reflection-only type and a type from the System.Xaml assembly belong to
					// different load contexts, so this comparison goes to TypeIdentity instead of
					// IsAssignableFrom.
					if (type2.Assembly.ReflectionOnly && type.Assembly == typeof(XamlType).Assembly)
					{
						return TypeIdentity.IsAssignableTo(type, type2);
					}
					return type.IsAssignableFrom(type2);
				}
				if (current == xamlType)
				{
					return true;
				}
				current = current.BaseType;
			}
			while (current != null);
		}
		return false;
	}

	protected override XamlMember LookupContentProperty()
	{
		return FindContentProperty(this);
	}

	/// <summary>
	/// A type that is not of this class first offers its own ContentProperty. Otherwise attribute
	/// metadata is read with GetCustomAttributesData, which does not construct the attributes. One
	/// attribute type gives the name as its first constructor argument, another as a named
	/// argument, and the first string found wins. If nothing is found, the search repeats on the
	/// base type.
	/// </summary>
	private static XamlMember FindContentProperty(XamlType xamlType)
	{
		if (xamlType == null)
		{
			return null;
		}
		XamlMember xamlMember = null;
		if (!(xamlType is CustomXamlType))
		{
			xamlMember = xamlType.ContentProperty;
			if (xamlMember != null)
			{
				return xamlMember;
			}
		}
		Type underlyingType = xamlType.UnderlyingType;
		if (underlyingType == null)
		{
			return null;
		}
		string text = null;
		foreach (CustomAttributeData item in underlyingType.GetCustomAttributesData())
		{
			string fullName = item.Constructor.DeclaringType.FullName;
			CustomAttributeTypedArgument value;
			if (!(fullName == StringTable4.Get(-661727216)) || item.ConstructorArguments.Count < 1)
			{
				if (fullName != StringTable4.Get(-661754766))
				{
					continue;
				}
				foreach (CustomAttributeNamedArgument namedArgument in item.NamedArguments)
				{
					if (namedArgument.MemberInfo.Name == StringTable4.Get(-662438344))
					{
						value = namedArgument.TypedValue;
						text = value.Value as string;
						break;
					}
				}
			}
			else
			{
				value = item.ConstructorArguments[0];
				text = value.Value as string;
			}
			if (text != null)
			{
				break;
			}
		}
		if (text != null)
		{
			PropertyInfo property = underlyingType.GetProperty(text);
			if (property != null)
			{
				xamlMember = new XamlMember(property, xamlType.SchemaContext);
			}
			else
			{
				// The CLR type has no property of that name, so the member is made from the name
				// and the declaring type alone, as not attachable.
				xamlMember = new XamlMember(text, xamlType, false);
			}
		}
		if (xamlMember == null && xamlType.BaseType != null)
		{
			xamlMember = FindContentProperty(xamlType.BaseType);
		}
		return xamlMember;
	}

	public bool? MarkupExtension()
	{
		return markupExtension;
	}

	public void MarkupExtension(bool? value)
	{
		markupExtension = value;
	}

	/// <summary>
	/// Returns the argument itself when it already has this class. Otherwise it builds a new
	/// instance, from the CLR type when there is one, or else from the namespace, name and type
	/// arguments.
	/// </summary>
	public static CustomXamlType From(XamlType xamlType)
	{
		if (xamlType == null)
		{
			return null;
		}
		CustomXamlType result = xamlType as CustomXamlType;
		if (result != null)
		{
			return result;
		}
		if (xamlType.UnderlyingType != null)
		{
			result = new CustomXamlType(xamlType.UnderlyingType, xamlType.SchemaContext);
		}
		else
		{
			result = new CustomXamlType(xamlType.PreferredXamlNamespace, xamlType.Name, xamlType.TypeArguments, xamlType.SchemaContext);
		}
		return result;
	}

	/// <summary>
	/// An explicit ClrType wins over the base lookup, and while it is set the type is never
	/// reported as unknown.
	/// </summary>
	protected override Type LookupUnderlyingType()
	{
		return ClrType() ?? base.LookupUnderlyingType();
	}

	protected override bool LookupIsUnknown()
	{
		if (ClrType() != null)
		{
			return false;
		}
		return base.LookupIsUnknown();
	}

	public void SetTypeName(string name)
	{
		base.Name = name;
	}
}
