/*
 * Each method yields queries over one contiguous, one-based, inclusive run of rows owned by this
 * record; a start of zero yields nothing, and the run ends just before the next record's start, or
 * at the list's end for the final record.
 */
using System.Collections.Generic;

internal sealed partial class RecordView
{
    internal IEnumerable<ItemQuery> FirstRange()
    {
        var reader = database.hxv();
        var list = reader.ykp();
        var ranges = reader.yko();
        int first = (int)recordTable.lrh();
        if (first == 0)
            yield break;

        int last;
        // Example: start 3 and a next record's start of 7 give rows 3 to 6.
        if (recordIndex == ranges.Count())
            last = list.Count();
        else
            last = (int)ranges.AsList()[recordIndex].lrh() - 1;

        for (int i = first; i <= last; ++i)
            yield return new ItemQuery(bbf.LocalVariable, i);
    }

    internal IEnumerable<ItemQuery> SecondRange()
    {
        var reader = database.hxv();
        var list = reader.ykq();
        var ranges = reader.yko();
        int first = (int)recordTable.lri();
        if (first == 0)
            yield break;

        int last;
        if (recordIndex == ranges.Count())
            last = list.Count();
        else
            last = (int)ranges.AsList()[recordIndex].lri() - 1;

        for (int i = first; i <= last; ++i)
            yield return new ItemQuery(bbf.LocalConstant, i);
    }
}
