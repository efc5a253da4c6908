// The rest of RawContent (src/RawContent.cs): the setter of its bytes.
internal sealed partial class RawContent
{
    void SetData(byte[] value) => data = value;
}
