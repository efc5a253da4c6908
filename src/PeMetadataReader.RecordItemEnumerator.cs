using System;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class PeMetadataReader
{
    /// <summary>
    /// The lazy sequence of debug directory entries: Size bytes of 28-byte entries read from View.
    /// Created in state -2, a fresh enumerable; each enumeration reads from its own copy of the view.
    /// </summary>
    sealed class RecordItemEnumerator : IEnumerable<DebugDirectoryEntry>
    {
        const int EntrySize = 28;

        readonly int state;

        public RecordItemEnumerator(int state)
        {
            this.state = state;
        }

        public ByteStreamView View { get; set; }

        public int Size { get; set; }

        public IEnumerator<DebugDirectoryEntry> GetEnumerator()
        {
            if (state != -2)
                throw new InvalidOperationException();
            return Read(View, Size).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        static IEnumerable<DebugDirectoryEntry> Read(ByteStreamView view, int size)
        {
            for (int count = size / EntrySize; count > 0; count--)
                yield return ReadResourceEntry(view);
        }
    }
}
