internal sealed partial class RawContent : ResourceRoot {
    private byte[] data;
    public RawContent() {
    }
    public RawContent(string name, byte[] data) {
        GetInfo().Name = name;
        // The name is set on GetInfo() before SetData receives the bytes.
        SetData(data);
    }
}
