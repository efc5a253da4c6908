/*
 * Abstract partial parser base that holds the parser's working state: position counters, the
 * current token, six injected collaborators, a stack of statement lists, four index counters, a
 * value stack and an output writer. The constructor rejects any null collaborator and fixes strict
 * mode once from the source reader. Derived classes supply ProcessCommand.
 */
using System;
using System.Collections.Generic;
using System.IO;

abstract partial class ParserBase
{
    private bool isDone;

    private int lineNumber;

    private uint columnNumber;

    private uint lastColumnNumber;

    private IToken currentToken;

    protected abstract void ProcessCommand(string xPath, string xmlns, string[] ruleNodeNames);

    private readonly IDiagnosticSink diagnostics;
    private readonly bool isStrictMode;
    private readonly IScopeProvider scopeProvider;
    private readonly ISymbolTable symbolTable;
    private readonly ISourceReader sourceReader;
    private readonly IOutputSink outputSink;

    protected bool hasErrors;

    private readonly IOptions options;

    private readonly Stack<List<Statement2>> scopeStack = new Stack<List<Statement2>>();

    private int blockIndex = -1;
    private int loopIndex = -1;
    private int branchIndex = -1;
    private int labelIndex = -1;

    private readonly List<ValueTuple<string, ScopeEntry>> scopeEntries = new List<ValueTuple<string, ScopeEntry>>();

    /// <summary>
    /// Public field defaulting to the console, so callers can redirect output by assigning another
    /// writer.
    /// </summary>
    public TextWriter Output = Console.Out;

    public int depth;

    private int pendingCount;

    /// <summary>
    /// Starts with room for 256 values.
    /// </summary>
    private object[] valueStack = new object[256];

    private object lastValue;

    private int savedIndex;

    private int endIndex;

    public ParserBase(ISourceReader sourceReader, ISymbolTable symbolTable, IDiagnosticSink diagnostics,
        IOptions options, IScopeProvider scopeProvider, IOutputSink outputSink)
    {
        // A null dependency throws ArgumentNullException naming that parameter, so no parser is
        // built with a missing collaborator.
        this.sourceReader = sourceReader ?? throw new ArgumentNullException(nameof(sourceReader));
        this.symbolTable = symbolTable ?? throw new ArgumentNullException(nameof(symbolTable));
        this.diagnostics = diagnostics ?? throw new ArgumentNullException(nameof(diagnostics));
        this.options = options ?? throw new ArgumentNullException(nameof(options));
        this.scopeProvider = scopeProvider ?? throw new ArgumentNullException(nameof(scopeProvider));
        this.outputSink = outputSink ?? throw new ArgumentNullException(nameof(outputSink));

        // Runs after the null check on sourceReader, and the field is readonly, so strict mode
        // stays fixed for this parser's lifetime.
        isStrictMode = sourceReader.zma().foi();
    }
}
