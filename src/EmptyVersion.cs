using System;

static class EmptyVersion
{
    static readonly Version s_Value = new Version(0, 0, 0, 0);

    public static Version Value() => s_Value;

    public static bool IsEmpty(Version version)
    {
        if (version is null)
            throw new ArgumentNullException(StringTable4.GetString(-661675199));

        return version == Value();
    }

    public static Version? NullIfEmpty(Version? version)
    {
        if (version is null)
            return null;
        if (IsEmpty(version))
            return null;
        return version;
    }
}
