/// <summary>
/// Sealed RecordSet.Record with only a parameterless constructor.
/// </summary>
internal sealed class EmptyDescriptor : RecordSet.Record {
    public EmptyDescriptor() {
    }
}
