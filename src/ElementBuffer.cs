/// <summary>
/// Growable buffer of RecordFieldHolder items with a separate count and a struct enumerator.
/// </summary>
internal sealed class ElementBuffer {
    private RecordFieldHolder[] items;
    private int count;
    public ElementBuffer() {
        // The default capacity is four slots, with count at zero.
        items = new RecordFieldHolder[4];
    }
    public ElementBuffer(int capacity) {
        items = new RecordFieldHolder[capacity];
    }
    public ElementBuffer(params RecordFieldHolder[] values) {
        if (values == null) {
            // A null argument becomes an empty array. Otherwise the caller's array is adopted
            // without copying, and every element counts as present.
            values = System.Array.Empty<RecordFieldHolder>();
        }
        items = values;
        count = values.Length;
    }
    public struct ElementEnumerator {
        private int position;
        private readonly ElementBuffer buffer;
        public ElementEnumerator(ElementBuffer buffer) {
            // Starts at -1, before the first element.
            position = -1;
            this.buffer = buffer;
        }
    }
}
