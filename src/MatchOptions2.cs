using System;

/// <summary>
/// The option forms that CommandLineParser accepts and the ways an option name is matched.
/// </summary>
[Flags]
internal enum MatchOptions2
{
    LongOption = 1 << 0,
    ShortOption = 1 << 1,
    ShortOptionDash = 1 << 2,
    LongOptionValueEquals = 1 << 3,
    LongOptionValueSeparate = 1 << 4,
    ShortOptionValueAttached = 1 << 5,
    ShortOptionValueSeparate = 1 << 6,
    ShortOptionBundling = 1 << 7,
    OptionAbbreviation = 1 << 8,
    SingleDashLongOption = 1 << 9,
    ForwardSlashOption = 1 << 10,
}
