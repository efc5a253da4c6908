/// <summary>
/// Parses color and path-geometry strings into value objects. Color text is first classified by
/// ColorTable.ParseSpec, then routed to the hex, profile-based, scRGB or named-color parser, and
/// malformed text is reported as FormatException. Path text goes through PathDataParser into an
/// ItemWriter; ParseFlaggedText first consumes an optional leading 'F0' or 'F1' that selects the
/// fill rule, and its callers apply that rule only once parsing has finished. ReadObject rebuilds a
/// DesignerValue from binary data through FlowContext, while WriteObject parses text straight into
/// a FlowContext built on a CompactWriter.
/// </summary>
internal static class ColorParsing
{
    /// <summary>
    /// Uses the character code directly: codes 0x30 to 57 are the digits '0' to '9', and a to f map
    /// to 10 to 15 in either case, so 'c' and 'C' each give 12; anything else throws.
    /// </summary>
    private static int ParseHexDigit(char digit)
    {
        int code = digit;
        {
            if (code >= 0x30)
            {
                if (code <= 57)
                {
                    return code - 0x30;
                }
            }
        }
        if (code >= 'a' && code <= 'f')
        {
            return code - 'a' + 10;
        }
        if (code >= 'A' && code <= 'F')
        {
            return code - 'A' + 10;
        }
        throw new System.FormatException(ErrorMessages2.InvalidFormat);
    }
    /// <summary>
    /// Expects a leading '#' at index 0 and picks the layout from the length: above 7 is read as
    /// #AARRGGBB, above 5 as #RRGGBB with alpha 255, exactly 5 as #ARGB and anything shorter as
    /// #RGB. Single-digit forms repeat each nibble, so "#f80" gives red 15+15*16=255, green
    /// 8+8*16=136, blue 0, alpha 255.
    /// </summary>
    private static ColorValue ParseHexColor(string text)
    {
        int alpha = 255;
        int red, green, blue;
        if (text.Length > 7)
        {
            alpha = ParseHexDigit(text[1]) * 0x10 + ParseHexDigit(text[2]);
            red = ParseHexDigit(text[3]) * 0x10 + ParseHexDigit(text[4]);
            green = ParseHexDigit(text[5]) * 0x10 + ParseHexDigit(text[6]);
            blue = ParseHexDigit(text[7]) * 0x10 + ParseHexDigit(text[8]);
        }
        else
        {
            if (text.Length > 5)
            {
                red = ParseHexDigit(text[1]) * 0x10 + ParseHexDigit(text[2]);
                green = ParseHexDigit(text[3]) * 0x10 + ParseHexDigit(text[4]);
                blue = ParseHexDigit(text[5]) * 0x10 + ParseHexDigit(text[6]);
            }
            else
            {
                if (text.Length > 4)
                {
                    alpha = ParseHexDigit(text[1]);
                    alpha = alpha + alpha * 0x10;
                    red = ParseHexDigit(text[2]);
                    red = red + red * 0x10;
                    green = ParseHexDigit(text[3]);
                    green = green + green * 0x10;
                    blue = ParseHexDigit(text[4]);
                    blue = blue + blue * 0x10;
                }
                else
                {
                    red = ParseHexDigit(text[1]);
                    red = red + red * 0x10;
                    green = ParseHexDigit(text[2]);
                    green = green + green * 0x10;
                    blue = ParseHexDigit(text[3]);
                    blue = blue + blue * 0x10;
                }
            }
        }
        return ColorValue.FromBytes((byte)alpha, (byte)red, (byte)green, (byte)blue);
    }
    private static ColorValue ParseProfileColor(string text, System.IFormatProvider provider, System.ComponentModel.ITypeDescriptorContext context)
    {
        // The prefix is compared ignoring case; the Substring(13) below then drops a fixed 13
        // characters, so the two must stay in step.
        if (!text.StartsWith(StringTable4.Get(-661697744), System.StringComparison.OrdinalIgnoreCase))
        {
            throw new System.FormatException(ErrorMessages2.InvalidFormat);
        }
        string tokens = text.Substring(13);
        tokens = tokens.Trim();
        int index;
        Endpoints endpoints;
        // After trimming, the first space-separated word is the profile name, and at least one
        // more word must follow it.
        string[] parts = tokens.Split(new char[] { ' ' });
        if (parts.GetLength(0) < 2)
        {
            throw new System.FormatException(ErrorMessages2.InvalidFormat);
        }
        tokens = tokens.Substring(parts[0].Length);
        NumberTokenReader reader = new NumberTokenReader(tokens, provider);
        // Counts the numbers left after the name, splitting on commas and spaces: for " 1, 0.5,
        // 0.2, 0.3" count is 4, giving alpha 1 and a three-element values array.
        int count = tokens.Split(new char[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries).GetLength(0);
        float[] values;
        System.Uri profileUri;
        // ReadRequiredToken is called count times in all, once here for alpha and count-1 times in
        // the loop.
        float alpha = System.Convert.ToSingle(reader.ReadRequiredToken(), provider);
        values = new float[count - 1];
        for (index = 0; index < count - 1; index++)
        {
            values[index] = System.Convert.ToSingle(reader.ReadRequiredToken(), provider);
        }
        string profileName = parts[0];
        // The name is resolved against the descriptor context; when that yields a Source, Target
        // is combined with it as a base, otherwise Target is used alone.
        endpoints = UriResolution.ResolveUri(context, profileName);
        if (endpoints.Source != null)
        {
            profileUri = new System.Uri(endpoints.Source, endpoints.Target);
        }
        else
        {
            profileUri = endpoints.Target;
        }
        return ColorValue.FromProfile(alpha, values, profileUri);
    }
    /// <summary>
    /// Skips a fixed three-character prefix, checked with ordinal comparison, then requires three
    /// numbers and allows a fourth.
    /// </summary>
    private static ColorValue ParseScRgbColor(string text, System.IFormatProvider provider)
    {
        if (!text.StartsWith(StringTable4.Get(-661696955), System.StringComparison.Ordinal))
        {
            throw new System.FormatException(ErrorMessages2.InvalidFormat);
        }
        NumberTokenReader reader = new NumberTokenReader(text.Substring(3, text.Length - 3), provider);
        float[] values = new float[4];
        for (int index = 0; index < 3; index++)
        {
            values[index] = System.Convert.ToSingle(reader.ReadRequiredToken(), provider);
        }
        // With four numbers all four go to FromFloats in the order read, so "0.5,1,0,0" passes
        // 0.5, 1, 0, 0; with three, 1f is put in front of them. A fifth number is rejected.
        if (reader.MoveNextToken())
        {
            values[3] = System.Convert.ToSingle(reader.GetCurrentToken(), provider);
            if (reader.MoveNextToken())
            {
                throw new System.FormatException(ErrorMessages2.InvalidFormat);
            }
            return ColorValue.FromFloats(values[0], values[1], values[2], values[3]);
        }
        return ColorValue.FromFloats(1f, values[0], values[1], values[2]);
    }
    /// <summary>
    /// Same as ParseValueWithContext with a null context, which is consulted only for profile
    /// colors.
    /// </summary>
    internal static ColorValue ParseValue(string text, System.IFormatProvider provider)
    {
        return ParseValueWithContext(text, provider, null);
    }
    internal static ColorValue ParseValueWithContext(string text, System.IFormatProvider provider, System.ComponentModel.ITypeDescriptorContext context)
    {
        // Hex is checked first, then profile, then scRGB; only text flagged as none of those but
        // known reaches the named-color lookup.
        string spec = ColorTable.ParseSpec(text, out bool isKnown, out bool isHex, out bool isProfile, out bool isScRgb);
        if (!isKnown)
        {
            if (!isHex && !isScRgb && !isProfile)
            {
                throw new System.FormatException(ErrorMessages2.InvalidFormat);
            }
        }
        if (isHex)
        {
            return ParseHexColor(spec);
        }
        if (isProfile)
        {
            return ParseProfileColor(spec, provider, context);
        }
        if (isScRgb)
        {
            return ParseScRgbColor(spec, provider);
        }
        // A known name can still be missing from the table; the UnknownColor sentinel catches that
        // case.
        ColorArgb argb = ColorTable.ArgbFromName(spec);
        if (argb == ColorArgb.UnknownColor)
        {
            throw new System.FormatException(ErrorMessages2.InvalidFormat);
        }
        return ColorValue.FromPacked((uint)argb);
    }
    /// <summary>
    /// Like ParseValueWithContext but returns a NamedColor: parsed values are wrapped in a new one,
    /// while a known name returns the table's own instance. Empty text gets the separate EmptyValue
    /// message.
    /// </summary>
    internal static Measurement ParseBrush(string text, System.IFormatProvider provider, System.ComponentModel.ITypeDescriptorContext context)
    {
        string spec = ColorTable.ParseSpec(text, out bool isKnown, out bool isHex, out bool isProfile, out bool isScRgb);
        if (spec.Length == 0)
        {
            throw new System.FormatException(ErrorMessages2.EmptyValue);
        }
        if (isHex)
        {
            return new NamedColor(ParseHexColor(spec));
        }
        if (isProfile)
        {
            return new NamedColor(ParseProfileColor(spec, provider, context));
        }
        if (isScRgb)
        {
            return new NamedColor(ParseScRgbColor(spec, provider));
        }
        if (isKnown)
        {
            NamedColor known = ColorTable.FromName(spec);
            if (known != null)
            {
                return known;
            }
        }
        throw new System.FormatException(ErrorMessages2.InvalidFormat);
    }
    /// <summary>
    /// Parses path data from the first character, with no fill-rule prefix, and returns the items
    /// gathered by the recorder.
    /// </summary>
    internal static ItemCollection ParseDocument(string text, System.IFormatProvider provider)
    {
        PathRecorder recorder = new PathRecorder();
        PathDataParser parser = new PathDataParser();
        parser.Parse(recorder, text, 0);
        return recorder.GetRecorder().Items;
    }
    internal static object ReadObject(ExtendedBinaryReader reader)
    {
        DesignerValue value = new DesignerValue();
        // The using block disposes the writer before the value is returned, so writing is finished
        // before the value is handed out.
        using (ItemWriter writer = value.CreateStream())
        {
            FlowContext.Deserialize(reader, writer, value);
        }
        return value;
    }
    internal static void WriteObject(CompactWriter writer, string text)
    {
        // Keeps the type's default unless the text begins with an F prefix, unlike
        // ParseDocumentText, which starts from EvenOdd.
        DescriptorInfo fillRule = default(DescriptorInfo);
        FlowContext context = new FlowContext(writer);
        // ParseFlaggedText disposes the context it is given; the fill rule it read is set on the
        // context only afterwards, and Complete comes last.
        ParseFlaggedText(context, text, ref fillRule);
        context.SetFillRule(fillRule);
        context.Complete();
    }
    internal static Formattable ParseDocumentText(string text, System.IFormatProvider provider)
    {
        // EvenOdd stands unless the text starts with 'F1'.
        DescriptorInfo fillRule = DescriptorInfo.EvenOdd;
        DesignerValue value = new DesignerValue();
        ItemWriter writer = value.CreateStream();
        // The writer is disposed inside ParseFlaggedText, so it is not used again here.
        ParseFlaggedText(writer, text, ref fillRule);
        value.SetValue(fillRule);
        return value;
    }
    /// <summary>
    /// Disposes writer in every case, including null text, which writes nothing and leaves fillRule
    /// unchanged. Leading whitespace is skipped; an 'F' must then be followed, after optional
    /// whitespace, by '0' for EvenOdd or '1' for Nonzero. For "F1 M0,0" fillRule becomes Nonzero
    /// and path parsing starts at index 2.
    /// </summary>
    public static void ParseFlaggedText(ItemWriter writer, string text, ref DescriptorInfo fillRule)
    {
        int index = 0;
        using (writer)
        {
            if (text != null)
            {
                {
                    while (index < text.Length && char.IsWhiteSpace(text, index))
                    {
                        index += 1;
                    }
                }
                if (index < text.Length && text[index] == 'F')
                {
                    {
                        index += 1;
                        while (index < text.Length && char.IsWhiteSpace(text, index))
                        {
                            index += 1;
                        }
                    }
                    // An F at the end of the text, or followed by any other character, is
                    // malformed.
                    if (index == text.Length || (text[index] != '0' && text[index] != '1'))
                    {
                        throw new System.FormatException(ErrorMessages2.InvalidFormat);
                    }
                    fillRule = text[index] == '0' ? DescriptorInfo.EvenOdd : DescriptorInfo.Nonzero;
                    index += 1;
                }
                PathDataParser parser = new PathDataParser();
                parser.Parse(writer, text, index);
            }
        }
    }
}
