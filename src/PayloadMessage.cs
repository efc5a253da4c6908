/// <summary>
/// Holds byte-array content and a label for a message that has a name and a location, exposes both
/// through get/set method pairs, and passes itself to the visitor's Visit on Accept.
/// </summary>
internal sealed class PayloadMessage :
    MessageBase
{
    byte[] content;
    string label;

    public PayloadMessage(string name, Location location, string label)
        : base(name, location)
    {
        this.label = label;
    }

    public byte[] Content()
    {
        return content;
    }

    public void Content(byte[] value)
    {
        content = value;
    }

    public string Label()
    {
        return label;
    }

    public void Label(string value)
    {
        label = value;
    }

    public override void Accept(IEntryVisitor visitor)
    {
        visitor.Visit(this);
    }
}
