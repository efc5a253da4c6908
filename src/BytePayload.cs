internal sealed partial class BytePayload : ByteSource {
    private readonly System.ReadOnlyMemory<byte> data;
    public BytePayload(System.ReadOnlyMemory<byte> data) {
        // ReadOnlyMemory is a view, so this shares the caller's underlying buffer.
        this.data = data;
    }
}
