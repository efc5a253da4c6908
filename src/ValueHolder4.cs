/// <summary>
/// Stores a single TypeBinding2 reference, read and replaced through the two Value overloads.
/// </summary>
internal abstract class ValueHolder4 : IValueOwner
{
    private TypeBinding2 binding;

    public TypeBinding2 Value()
    {
        return binding;
    }

    public void Value(TypeBinding2 value)
    {
        binding = value;
    }
}
