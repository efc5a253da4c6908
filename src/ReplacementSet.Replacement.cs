/// <summary>
/// The accessors that ReplacementSet.Replacement calls in method form: each reads its field, or
/// sets it when given a value.
/// </summary>
internal sealed partial class ReplacementSet
{
    sealed partial class Replacement
    {
        public int Location() => location;

        public void Location(int value) => location = value;

        public int Length() => length;

        public void Length(int value) => length = value;

        public string Value() => value;

        public void Value(string value) => this.value = value;
    }
}
