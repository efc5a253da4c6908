/*
 * Defines a mutable three-coordinate point of doubles that can be parsed from invariant-culture
 * text and formatted with a provider-chosen separator. It also defines small holders for a string
 * or a flag, a member reference that can be built implicitly from a XamlMember, and a type
 * converter between strings and Extent values. Point3D keeps two kinds of equality: the operators
 * compare with double ==, while Equals, IsEqualTo and AreEqual compare with double.Equals.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xaml;

[Serializable]
[TypeConverter(typeof(ConverterHint))]
struct Point3D : IFormattable
{
    /// <summary>
    /// Struct fields: calling a setter such as X(double) on a copy changes only that copy, not the
    /// original.
    /// </summary>
    double _x;
    double _y;
    double _z;

    public Point3D(double x, double y, double z)
    {
        _x = x;
        _y = y;
        _z = z;
    }

    public static bool operator ==(Point3D left, Point3D right)
    {
        // Uses ==, so NaN never equals NaN here, while AreEqual uses Equals, where NaN equals NaN.
        return left.X() == right.X() && left.Y() == right.Y() && left.Z() == right.Z();
    }

    public static bool operator !=(Point3D left, Point3D right)
    {
        return !(left == right);
    }

    public static bool AreEqual(Point3D left, Point3D right)
    {
        // double.Equals treats NaN as equal to NaN, unlike ==, so this can return true where
        // operator == returns false.
        return left.X().Equals(right.X()) && left.Y().Equals(right.Y()) && left.Z().Equals(right.Z());
    }

    public override bool Equals(object obj)
    {
        // Any boxed value that is not a Point3D, or null, returns false. Otherwise it delegates to
        // AreEqual, so it agrees with IsEqualTo but not with operator ==.
        if (obj == null || !(obj is Point3D))
            return false;

        var right = (Point3D)obj;

        return AreEqual(this, right);
    }

    public bool IsEqualTo(Point3D right)
    {
        return AreEqual(this, right);
    }

    public override int GetHashCode()
    {
        // XOR of the three hashes; points with the same coordinates in another order, such as
        // (1,2,3) and (3,2,1), share a hash.
        return X().GetHashCode() ^ Y().GetHashCode() ^ Z().GetHashCode();
    }

    public static Point3D Parse(string source)
    {
        // Always parses with the invariant culture, whatever the current culture is.
        IFormatProvider provider = UriResolution.GetInvariantCulture();
        var reader = new NumberTokenReader(source, provider);

        // Tokens are read in order as x, y, z, so "1.5,2,3" yields (1.5, 2, 3).
        string first = reader.NextTokenRequired();
        var result = new Point3D(
            Convert.ToDouble(first, provider),
            Convert.ToDouble(reader.NextTokenRequired(), provider),
            Convert.ToDouble(reader.NextTokenRequired(), provider));

        // Throws when text is left after the third number, so "1,2,3,4" is rejected.
        reader.EnsureEnd();

        return result;
    }

    public double X()
    {
        return _x;
    }

    public void X(double value)
    {
        _x = value;
    }

    public double Y()
    {
        return _y;
    }

    public void Y(double value)
    {
        _y = value;
    }

    public double Z()
    {
        return _z;
    }

    public void Z(double value)
    {
        _z = value;
    }

    public override string ToString()
    {
        return FormatValue(null, null);
    }

    public string Format(IFormatProvider provider)
    {
        return FormatValue(null, provider);
    }

    string IFormattable.ToString(string format, IFormatProvider provider)
    {
        return FormatValue(format, provider);
    }

    /// <summary>
    /// The same format string is applied to every coordinate. ToString passes a null provider,
    /// which string.Format resolves to the current culture for the numbers.
    /// </summary>
    internal string FormatValue(string format, IFormatProvider provider)
    {
        // The separator comes from the provider, so formatted text reads back through Parse only
        // when it uses the same separator.
        char separator = NumberTokenReader.GetNumericListSeparator(provider);
        // The composite format is built from stored pieces with the caller's format placed between
        // them. The arguments are the separator followed by the three coordinates.
        return string.Format(
            provider,
            StringTable4.Get(-661697596) + format + StringTable4.Get(-661697986) + format + StringTable4.Get(-661697802) + format + StringTable4.Get(-662491206),
            separator, _x, _y, _z);
    }
}

/// <summary>
/// Holds a single string that stays null until Text(string) is called. Being abstract, it is used
/// only through subclasses.
/// </summary>
abstract class TextRecordBase : BaseDescriptor
{
    string _text;

    public string Text()
    {
        return _text;
    }

    public void Text(string value)
    {
        _text = value;
    }
}

/// <summary>
/// Holds one flag, which is false until Flag(bool) sets it.
/// </summary>
sealed class BoolRecord : BaseDescriptor
{
    bool _flag;

    public bool Flag()
    {
        return _flag;
    }

    public void Flag(bool value)
    {
        _flag = value;
    }
}

/// <summary>
/// Both values are set only through the constructor, because the setters are private, so a
/// reference does not change after it is built.
/// </summary>
sealed class MemberReference : AttributeStore
{
    FileHandle _declaringType;
    string _memberName;

    public MemberReference(FileHandle declaringType, string memberName)
    {
        SetDeclaringType(declaringType);
        SetMemberName(memberName);
    }

    public FileHandle DeclaringType()
    {
        return _declaringType;
    }

    void SetDeclaringType(FileHandle value)
    {
        _declaringType = value;
    }

    public string MemberName()
    {
        return _memberName;
    }

    void SetMemberName(string value)
    {
        _memberName = value;
    }

    /// <summary>
    /// A null member converts to null instead of throwing. Otherwise the member's declaring type
    /// and name are copied into a new reference.
    /// </summary>
    public static implicit operator MemberReference(XamlMember member)
    {
        if (member == null)
            return null;

        return new MemberReference((FileHandle)member.DeclaringType, member.Name);
    }
}

/// <summary>
/// Reports string as convertible in both directions. Strings are parsed by Extent.Parse and written
/// back by Extent.FormatWith with the given culture.
/// </summary>
sealed class Point3DConverter : TypeConverter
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
        // Null is rejected before the string check.
        if (value == null)
            throw GetConvertFromException(value);

        var text = value as string;
        if (text != null)
            return Extent.Parse(text);

        return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        // Only Extent values are handled here; anything else goes to the base converter.
        if (destinationType != null && value is Extent)
        {
            var extent = (Extent)value;
            // For any destination other than string, even with an Extent value, the base converter
            // decides the result.
            if (destinationType == typeof(string))
                return extent.FormatWith(null, culture);
        }

        return base.ConvertTo(context, culture, value, destinationType);
    }
}
