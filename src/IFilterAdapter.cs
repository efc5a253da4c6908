/*
 * Filters resolved items under a context and adapts single strings, possibly to null.
 */
using System.Collections.Generic;

interface IFilterAdapter
{
    IEnumerable<ResolvedItem> Filter(IEnumerable<ResolvedItem> items, FilterContext context);
    string? Adapt(string value);
}
