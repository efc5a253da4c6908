/// <summary>
/// Creates an ArraySlice over an array from a signed or unsigned start index.
/// </summary>
static class SegmentFactory {
    public static ArraySlice<T> CreateSegment<T>(T[] array, int index) {
        return new ArraySlice<T>(array, index);
    }

    public static ArraySlice<T> CreateSegmentUnsigned<T>(T[] array, uint index) {
        return new ArraySlice<T>(array, index);
    }
}
