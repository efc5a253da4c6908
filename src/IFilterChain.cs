/*
 * Looks up stream transforms by name and applies them to a byte array.
 */
using System.Collections.Generic;

interface IFilterChain
{
    IEnumerable<IStreamTransform> GetFilters(string name);
    byte[] ApplyFilters(byte[] data, IEnumerable<IStreamTransform> filters, ProcessContext context);
}
