// The rest of RawContent (006_part/src/RawContent.cs): the setter of its bytes.
internal sealed partial class RawContent
{
    void SetData(byte[] value) => data = value;
}
