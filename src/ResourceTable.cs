/// <summary>
/// String-keyed table of OptionalValue; ordinal comparison makes keys case-sensitive and
/// culture-independent.
/// </summary>
internal sealed class ResourceTable : System.Collections.Generic.Dictionary<string, OptionalValue> {
    public ResourceTable() : base(System.StringComparer.Ordinal) {
    }
}
