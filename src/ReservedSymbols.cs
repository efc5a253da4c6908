/// <summary>
/// Interns each reserved symbol once into a static field, so other code can compare against these
/// shared instances instead of interning the names again.
/// </summary>
static class ReservedSymbols
{
    public static readonly Symbol ReservedSymbol1 = Symbol.Intern("@do");
    public static readonly Symbol ReservedSymbol2 = Symbol.Intern("@if");
    public static readonly Symbol ReservedSymbol3 = Symbol.Intern("@in");
    public static readonly Symbol ReservedSymbol4 = Symbol.Intern("@is");
    public static readonly Symbol ReservedSymbol5 = Symbol.Intern("@is-f");
}
