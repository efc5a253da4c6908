/// <summary>
/// Base for Lisp values; unless a subclass overrides it, an instance prints as fixed text.
/// </summary>
abstract class LispValue
{
    public override string ToString()
    {
        return "Function";
    }
}
