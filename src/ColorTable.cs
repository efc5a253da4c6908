/*
 * Maps color names and packed 32-bit ARGB values to shared NamedColor instances, and classifies
 * color spec strings. A name lookup goes through ArgbFromName, which reads a name table built
 * lazily on first use, and then through FromArgb, which returns one cached NamedColor per distinct
 * packed value and creates it on the first request. Every access to the shared cache dictionary in
 * this class is made under a lock on that dictionary. ParseSpec stands apart from the lookups: it
 * only trims a spec and reports which kind of color it appears to be, without building any color.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

static class ColorTable
{
    /// <summary>
    /// Sentinel that ArgbFromName returns when a name is null or not in the table. FromName
    /// compares against it to decide between returning null and returning a color.
    /// </summary>
    const ColorArgb UnknownColor = (ColorArgb)1u;

    /// <summary>
    /// Keyed by the packed value, so repeated requests for the same value share one NamedColor.
    /// Both readers and writers lock on this dictionary itself.
    /// </summary>
    static Dictionary<UInt32, NamedColor> colorCache = new Dictionary<UInt32, NamedColor>();

    /// <summary>
    /// With its default mode, Lazy builds the table only once, on the first ArgbFromName call, even
    /// under concurrent first access. After that the dictionary is only read.
    /// </summary>
    static readonly Lazy<Dictionary<string, ColorArgb>> namedColors = new Lazy<Dictionary<string, ColorArgb>>(CreateNamedColors);

    /// <summary>
    /// Returns null for a null or unlisted name, and otherwise the cached instance for that name's
    /// value. Two names mapped to the same value yield the same object.
    /// </summary>
    public static NamedColor FromName(string name)
    {
        if (name != null)
        {
            ColorArgb argb = ArgbFromName(name);
            if (argb != UnknownColor)
                return FromArgb((uint)argb);
        }

        return null;
    }

    public static bool Contains(NamedColor color)
    {
        // Scans every cached value using the default equality for NamedColor, so the cost grows
        // with the number of distinct values requested so far.
        lock (colorCache)
        {
            return colorCache.ContainsValue(color);
        }
    }

    public static NamedColor FromArgb(UInt32 argb)
    {
        NamedColor color = null;
        // Lookup and insert happen under one lock, so two threads asking for the same new value
        // cannot each create and store a different instance. For example, the first
        // FromArgb(uint.MaxValue) call creates and stores the color, and a second call returns
        // that same object.
        lock (colorCache)
        {
            if (!colorCache.TryGetValue(argb, out color))
            {
                color = new NamedColor(ColorValue.FromPacked(argb));
                colorCache[argb] = color;
            }
        }

        return color;
    }

    /// <summary>
    /// Classifies a spec after trimming it and returns the trimmed text. All four out flags are
    /// assigned on every return path. spec must not be null, because Trim is called on it directly.
    /// </summary>
    internal static string ParseSpec(string spec, out bool isKnownColor, out bool isNumericColor, out bool isContextColor, out bool isScRgbColor)
    {
        string trimmed = spec.Trim();
        // Only lengths 4, 5, 7 and 9 can be numeric, and only with a leading '#'. For example, "
        // #FF0000 " trims to "#FF0000", which has length 7 and returns as numeric. A string of one
        // of those lengths without '#' breaks out of the switch and goes on to the prefix checks.
        switch (trimmed.Length)
        {
            case 4:
            case 5:
            case 7:
            case 9:
                {
                    if (trimmed[0] == '#')
                    {
                        isNumericColor = true;
                        isScRgbColor = false;
                        isKnownColor = false;
                        isContextColor = false;
                        return trimmed;
                    }
                }
                break;
        }

        isNumericColor = false;
        // This ordinal, case-sensitive prefix check only sets flags and does not return, so the
        // case-insensitive check below still runs on the same text.
        if (trimmed.StartsWith(StringTable4.airm(-661696955), StringComparison.Ordinal))
        {
            isNumericColor = false;
            isScRgbColor = true;
            isKnownColor = false;
            isContextColor = false;
        }
        else
            isScRgbColor = false;
        // A match here returns at once as a context color and clears isScRgbColor, so this result
        // takes precedence over the flags set by the earlier prefix check.
        if (trimmed.StartsWith(StringTable4.airm(-661697744), StringComparison.OrdinalIgnoreCase))
        {
            isContextColor = true;
            isScRgbColor = false;
            isKnownColor = false;
            return trimmed;
        }

        // Text that reaches this point is reported as a known color name. Whether that name
        // actually exists is decided later by ArgbFromName, which returns UnknownColor when it
        // does not.
        isContextColor = false;
        isKnownColor = true;
        return trimmed;
    }

    internal static ColorArgb ArgbFromName(string name)
    {
        if (name == null)
            return UnknownColor;
        // Uppercasing with the invariant culture makes the lookup case-insensitive and independent
        // of the current culture against the ordinal-keyed table. As a result, a key stored with
        // lowercase letters could never be matched.
        string upperName = name.ToUpper(CultureInfo.InvariantCulture);

        ColorArgb argb;
        if (namedColors.Value.TryGetValue(upperName, out argb))
            return argb;
        return UnknownColor;
    }

    static Dictionary<string, ColorArgb> CreateNamedColors()
    {
        // Each AddColor call pairs a string-table id with a packed ARGB value. Some values repeat
        // under different ids, and FromArgb then maps all of those names to one shared instance.
        var colors = new Dictionary<string, ColorArgb>(StringComparer.Ordinal);
        AddColor(colors, -661696941, 4293982463u);
        AddColor(colors, -661696621, 4294634455u);
        AddColor(colors, -661700586, 4286578644u);
        AddColor(colors, -661700314, 4278255615u);
        AddColor(colors, -661700166, 4293984255u);
        AddColor(colors, -661700170, 4294309340u);
        AddColor(colors, -661699894, 4294960324u);
        AddColor(colors, -661700030, 4278190080u);
        AddColor(colors, -661699754, 4294962125u);
        AddColor(colors, -661700571, 4287245282u);
        AddColor(colors, -661700301, 4278190335u);
        AddColor(colors, -661700002, 4289014314u);
        AddColor(colors, -661697021, 4292786311u);
        AddColor(colors, -661697005, 4284456608u);
        AddColor(colors, -661700374, 4286578432u);
        AddColor(colors, -661696925, 4291979550u);
        AddColor(colors, -661699990, 4294934352u);
        AddColor(colors, -661699719, 4284782061u);
        AddColor(colors, -661699632, 4294965468u);
        AddColor(colors, -661699462, 4292613180u);
        AddColor(colors, -661700155, 4278255615u);
        AddColor(colors, -661699615, 4278190219u);
        AddColor(colors, -661699598, 4278225803u);
        AddColor(colors, -661699356, 4290283019u);
        AddColor(colors, -661699709, 4289309097u);
        AddColor(colors, -661696797, 4278215680u);
        AddColor(colors, -661696781, 4290623339u);
        AddColor(colors, -661699288, 4287299723u);
        AddColor(colors, -661699828, 4283788079u);
        AddColor(colors, -661700359, 4294937600u);
        AddColor(colors, -661700472, 4288230092u);
        AddColor(colors, -661699468, 4287299584u);
        AddColor(colors, -661700434, 4293498490u);
        AddColor(colors, -661696608, 4287609999u);
        AddColor(colors, -661699428, 4282924427u);
        AddColor(colors, -661699424, 4281290575u);
        AddColor(colors, -661699404, 4278243025u);
        AddColor(colors, -661700556, 4287889619u);
        AddColor(colors, -661699684, 4294907027u);
        AddColor(colors, -661699266, 4278239231u);
        AddColor(colors, -661699578, 4285098345u);
        AddColor(colors, -661700419, 4280193279u);
        AddColor(colors, -661696989, 4289864226u);
        AddColor(colors, -661699124, 4294966000u);
        AddColor(colors, -661699118, 4280453922u);
        AddColor(colors, -661699568, 4294902015u);
        AddColor(colors, -661696893, 4292664540u);
        AddColor(colors, -661700254, 4294506751u);
        AddColor(colors, -661696845, 4292519200u);
        AddColor(colors, -661700142, 4294956800u);
        AddColor(colors, -661700113, 4286611584u);
        AddColor(colors, -661699104, 4289593135u);
        AddColor(colors, -661699994, 4278222848u);
        AddColor(colors, -661699667, 4293984240u);
        AddColor(colors, -661699550, 4294928820u);
        AddColor(colors, -661696701, 4291648604u);
        AddColor(colors, -661699899, 4283105410u);
        AddColor(colors, -661699982, 4294967280u);
        AddColor(colors, -661700082, 4293977740u);
        AddColor(colors, -661699220, 4294963445u);
        AddColor(colors, -661699650, 4293322490u);
        AddColor(colors, -661696877, 4286381056u);
        AddColor(colors, -661696587, 4294965965u);
        AddColor(colors, -661696685, 4289583334u);
        AddColor(colors, -661700239, 4293951616u);
        AddColor(colors, -661696669, 4292935679u);
        AddColor(colors, -661698960, 4294638290u);
        AddColor(colors, -661696653, 4292072403u);
        AddColor(colors, -661700389, 4287688336u);
        AddColor(colors, -661696765, 4294948545u);
        AddColor(colors, -661699196, 4294942842u);
        AddColor(colors, -661699216, 4280332970u);
        AddColor(colors, -661700518, 4287090426u);
        AddColor(colors, -661699817, 4286023833u);
        AddColor(colors, -661699782, 4289774814u);
        AddColor(colors, -661699082, 4294967264u);
        AddColor(colors, -661696973, 4281519410u);
        AddColor(colors, -661700152, 4278255360u);
        AddColor(colors, -661700070, 4294635750u);
        AddColor(colors, -661699524, 4294902015u);
        AddColor(colors, -661699888, 4286578688u);
        AddColor(colors, -661699043, 4284927402u);
        AddColor(colors, -661700276, 4278190285u);
        AddColor(colors, -661700497, 4290401747u);
        AddColor(colors, -661700484, 4287852763u);
        AddColor(colors, -661699635, 4282168177u);
        AddColor(colors, -661699034, 4286277870u);
        AddColor(colors, -661698844, 4278254234u);
        AddColor(colors, -661698872, 4282962380u);
        AddColor(colors, -661698862, 4291237253u);
        AddColor(colors, -661700607, 4279834992u);
        AddColor(colors, -661696749, 4294311930u);
        AddColor(colors, -661696733, 4294960353u);
        AddColor(colors, -661699505, 4294960309u);
        AddColor(colors, -661699158, 4294958765u);
        AddColor(colors, -661700124, 4278190208u);
        AddColor(colors, -661699378, 4294833638u);
        AddColor(colors, -661696557, 4285238819u);
        AddColor(colors, -661700074, 4286611456u);
        AddColor(colors, -661696861, 4294919424u);
        AddColor(colors, -661699869, 4294944000u);
        AddColor(colors, -661699959, 4292505814u);
        AddColor(colors, -661699448, 4293847210u);
        AddColor(colors, -661696829, 4288215960u);
        AddColor(colors, -661699240, 4289720046u);
        AddColor(colors, -661699324, 4292571283u);
        AddColor(colors, -661700449, 4294963157u);
        AddColor(colors, -661696909, 4294957753u);
        AddColor(colors, -661700111, 4291659071u);
        AddColor(colors, -661700210, 4294951115u);
        AddColor(colors, -661700197, 4292714717u);
        AddColor(colors, -661700269, 4289781990u);
        AddColor(colors, -661699964, 4286578816u);
        AddColor(colors, -661698932, 4294901760u);
        AddColor(colors, -661696541, 4290547599u);
        AddColor(colors, -661696525, 4282477025u);
        AddColor(colors, -661699144, 4287317267u);
        AddColor(colors, -661699945, 4294606962u);
        AddColor(colors, -661700352, 4294222944u);
        AddColor(colors, -661699496, 4281240407u);
        AddColor(colors, -661699479, 4294964718u);
        AddColor(colors, -661699842, 4288696877u);
        AddColor(colors, -661699934, 4290822336u);
        AddColor(colors, -661699368, 4287090411u);
        AddColor(colors, -661696717, 4285160141u);
        AddColor(colors, -661696573, 4285563024u);
        AddColor(colors, -661700208, 4294966010u);
        AddColor(colors, -661698994, 4278255487u);
        AddColor(colors, -661696813, 4282811060u);
        AddColor(colors, -661698918, 4291998860u);
        AddColor(colors, -661700179, 4278222976u);
        AddColor(colors, -661699350, 4292394968u);
        AddColor(colors, -661699907, 4294927175u);
        AddColor(colors, -661698980, 16777215u);
        AddColor(colors, -661696637, 4282441936u);
        AddColor(colors, -661699768, 4293821166u);
        AddColor(colors, -661700062, 4294303411u);
        AddColor(colors, -661700329, 4294309365u);
        AddColor(colors, -661700034, uint.MaxValue);
        AddColor(colors, -661698974, 4288335154u);
        AddColor(colors, -661699749, 4294967040u);
        return colors;
    }

    static void AddColor(Dictionary<string, ColorArgb> colors, int nameId, uint argb)
    {
        // The indexer is used rather than Add, so a repeated name overwrites the earlier value
        // instead of throwing, and the last entry added for that name wins.
        colors[StringTable4.airm(nameId)] = (ColorArgb)argb;
    }
}
