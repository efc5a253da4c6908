using System;
using System.ComponentModel;
using System.Globalization;

/// <summary>
/// The type converter of Point3D (its TypeConverter attribute): a point from and to its text.
/// </summary>
internal sealed class ConverterHint : TypeConverter
{
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		if (sourceType == typeof(string))
			return true;

		return base.CanConvertFrom(context, sourceType);
	}

	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		if (destinationType == typeof(string))
			return true;

		return base.CanConvertTo(context, destinationType);
	}

	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		if (value == null)
			throw GetConvertFromException(value);

		var text = value as string;
		if (text != null)
			return Point3D.Parse(text);

		return base.ConvertFrom(context, culture, value);
	}

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		if (destinationType == typeof(string) && value is Point3D)
			return ((Point3D)value).FormatValue(null, culture);

		return base.ConvertTo(context, culture, value, destinationType);
	}
}
