/*
 * Converts strings to values through hcj.arkp and converts ColorValue instances back to strings
 * with their own culture-aware ToString3. Every other conversion is left to TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection.Emit;

internal sealed class BavConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string);
    }

    /// <summary>
    /// Static entry that passes no culture or context to hcj.arkp. A null string returns null
    /// instead of throwing.
    /// </summary>
    public static object ParseText(string text)
    {
        if (text == null)
        {
            return null;
        }
        return hcj.arkp(text, null);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        string text;
        if (value == null)
        {
            throw base.GetConvertFromException(value);
        }
        // A non-null value that is not a string is rejected with an ArgumentException rather than
        // handed to the base converter.
        if ((text = (value as string)) == null)
        {
            throw new ArgumentException(string.Format(ErrorMessages2.arwz, StringTable4.airm(-661697563)), StringTable4.airm(-661697653));
        }
        return hcj.arkp(text, culture, context);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        // Only ColorValue to string is handled here. Every other pairing, including a null
        // destination type, goes to the base implementation.
        if (destinationType != null && value is ColorValue && destinationType == typeof(string))
        {
            return ((ColorValue)value).ToString3(culture);
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
