/*
 * Reports an optional success flag and optional messages for the given items.
 */
using System.Collections.Generic;

interface IBatchResult
{
    bool? GetSuccess();
    IEnumerable<string>? GetMessages(IEnumerable<string> items);
}
