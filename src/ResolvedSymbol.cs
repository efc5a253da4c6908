/// <summary>
/// Forwards all six constructor arguments to ParserBase unchanged, then sets hasErrors to true, so
/// every new instance starts flagged.
/// </summary>
internal sealed class ResolvedSymbol : ParserBase
{
  public ResolvedSymbol(ISourceReader availableFrameworks, ISymbolTable frameworkComplianceRequirement, IDiagnosticSink parent, IOptions frameworkSelectionPolicy, IScopeProvider targetFramework, IOutputSink projectWrappingPolicy)
    : base(availableFrameworks, frameworkComplianceRequirement, parent, frameworkSelectionPolicy, targetFramework, projectWrappingPolicy)
  {
    this.hasErrors = true;
  }
}
