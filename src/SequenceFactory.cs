/// <summary>
/// Builds small lazy sequences. Prepend yields one element and then the rest, treating a null rest
/// as empty, Single yields one element, and Empty returns a shared empty array.
/// </summary>
static class SequenceFactory
{
    public static System.Collections.Generic.IEnumerable<T> Prepend<T>(
        T first,
        System.Collections.Generic.IEnumerable<T> rest)
    {
        T value = first;
        yield return value;
        if (rest != null)
            foreach (var item in rest)
                yield return item;
    }

    public static System.Collections.Generic.IEnumerable<T> Single<T>(T value)
    {
        yield return value;
    }

    public static System.Collections.Generic.IEnumerable<object> Empty()
    {
        return Talrono.FX.Empty<object>.Array;
    }
}
