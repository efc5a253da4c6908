sealed partial class LispLambda : LispCallable
{
    /// <summary>
    /// Lambdas print as this fixed text, never as their parameters or body.
    /// </summary>
    public override string ToString()
    {
        return "Lambda";
    }
}
