/*
 * Tests a set of strings for two entries from the string table; IsSfile is true only when both are
 * present. The set is kept by reference, so later changes to it affect the results.
 */
using System.Collections.Generic;

sealed class U_Filer
{
    ISet<string> _srcXtnGroup;

    public U_Filer(ISet<string> srcXtnGroup)
    {
        SetSrcXtnGroup(srcXtnGroup);
    }

    public ISet<string> GetSrcXtnGroup() => _srcXtnGroup;

    void SetSrcXtnGroup(ISet<string> value)
    {
        _srcXtnGroup = value;
    }

    public bool OurFile => GetSrcXtnGroup().Contains(StringTable4.GetString(-662451408));

    public bool SrcFile => GetSrcXtnGroup().Contains(StringTable4.GetString(-662451262));

    public bool IsSfile()
    {
        return OurFile && SrcFile;
    }
}
