/*
 * Converts between strings and bay values: parsing goes through bay.saw and formatting goes
 * through the instance's sax with a null first argument and the caller's culture. Non-string
 * sources and targets are delegated to TypeConverter, so the string overrides add to the base
 * capabilities instead of replacing them.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection.Emit;

internal sealed class BayConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == typeof(string))
        {
            return true;
        }
        return base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        if (destinationType == typeof(string))
        {
            return true;
        }
        return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // Null is rejected with the standard conversion exception before the string test, so it
        // never reaches the base fallback.
        if (value == null)
        {
            throw base.GetConvertFromException(value);
        }
        string text;
        if ((text = (value as string)) == null)
        {
            return base.ConvertFrom(context, culture, value);
        }
        return bay.saw(text);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        // A null destination or a value that is not a bay skips straight to the base call.
        if (destinationType != null && value is bay)
        {
            bay item = (bay)value;
            if (destinationType == typeof(string))
            {
                return item.sax(null, culture);
            }
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
