using System;
using System.Collections;
using System.Collections.Generic;

readonly partial struct UtRange
{
    /// <summary>
    /// Walks the tokens from start through start + count - 1.
    /// </summary>
    public UtRangeEnumerator GetEnumerator() => new UtRangeEnumerator(start, start + count - 1);

    IEnumerator<Token2> IEnumerable<Token2>.GetEnumerator() => GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public partial struct UtRangeEnumerator
    {
        readonly object IEnumerator.Current => Current;

        public void Reset() => throw new NotSupportedException();

        public readonly void Dispose()
        {
        }
    }
}
