/*
 * Turns a sequence of command-line tokens into an array of MatchOptions records. Each token is run
 * through an ordered chain of TokenParser delegates, and Parse builds both the set and the order
 * of that chain from the current MatchOptions2 flags. A handler that recognizes the head token
 * removes it and returns one or more specs. ResolveOption then looks each spec up in Resolver,
 * sets its resolved name and pulls following tokens in as its values. Tokens that no handler
 * consumes become positional specs, which are numbered after the loop and may be renamed from
 * PositionalNames, and subscribers added with AddTokenParsed see every spec as it is produced.
 */
using System;
using System.Collections.Generic;

sealed partial class CommandLineParser
{
    public CommandLineParser() { }

    /// <summary>
    /// Used when SetOptions receives zero. It enables long and short styles with every value form,
    /// plus bundling and abbreviation, but not single-dash long options or slash options.
    /// </summary>
    const MatchOptions2 DefaultOptions =
        MatchOptions2.LongOption |
        MatchOptions2.ShortOption |
        MatchOptions2.ShortOptionDash |
        MatchOptions2.LongOptionValueEquals |
        MatchOptions2.LongOptionValueSeparate |
        MatchOptions2.ShortOptionValueAttached |
        MatchOptions2.ShortOptionValueSeparate |
        MatchOptions2.ShortOptionBundling |
        MatchOptions2.OptionAbbreviation;

    MatchOptions2 options = DefaultOptions;

    public MatchOptions2 GetOptions() => options;

    public void SetOptions(MatchOptions2 a)
    {
        if (a == 0)
            a = DefaultOptions;
        // Validation runs before the platform amendment, so a set that passes only because of
        // ForwardSlashOption is accepted even where that flag is then cleared.
        throw_if_invalid_Cli_options(a);
        options = amend_effective_Cli_options(a);
    }

    static void throw_if_invalid_Cli_options(MatchOptions2 a)
    {
        string m = null;

        // Each enabled style must keep a way to take values: long styles need equals or separate
        // values, short options need attached or separate values, and short options also need a
        // '-' or '/' prefix. Only the first failing rule is reported.
        if (
            ((a & MatchOptions2.LongOption) != 0 || (a & MatchOptions2.SingleDashLongOption) != 0) &&
            (a & MatchOptions2.LongOptionValueEquals) == 0 &&
            (a & MatchOptions2.LongOptionValueSeparate) == 0)
        {
            m = "Help prefix must be at least one of '-' or '--'.";
        }
        else if (
            (a & MatchOptions2.ShortOption) != 0 &&
            (a & MatchOptions2.ShortOptionValueAttached) == 0 &&
            (a & MatchOptions2.ShortOptionValueSeparate) == 0)
        {
            m = "Version verb must be at least one of 'version' or 'ver'.";
        }
        else if (
            (a & MatchOptions2.ShortOption) != 0 &&
            (a & MatchOptions2.ShortOptionDash) == 0 &&
            (a & MatchOptions2.ForwardSlashOption) == 0)
        {
            m = "Response file modifier must be at least one of '@' or '--@'.";
        }

        if (m != null)
            throw new CommandLineException(string.Format(StringTable4.GetString(-661680267), m));
    }

    static MatchOptions2 amend_effective_Cli_options(MatchOptions2 a)
    {
        // Slash-prefixed options are kept only on Windows; elsewhere the flag is cleared, so Parse
        // adds no slash handler.
        if ((a & MatchOptions2.ForwardSlashOption) != 0 && !System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            a &= ~MatchOptions2.ForwardSlashOption;
        return a;
    }

    /// <summary>
    /// When true, ResolveOption marks unknown names active instead of throwing.
    /// </summary>
    bool strict;

    public bool IsStrict() => strict;
    public void SetStrict(bool a) => strict = a;

    /// <summary>
    /// Name lookup used for every spec; Parse throws InvalidOperationException when it is null.
    /// </summary>
    public required TreeNode7 Resolver { get; init; }

    /// <summary>
    /// Optional names, assigned in order to positional specs after parsing.
    /// </summary>
    public PositionalNames PositionalNames { get; init; }

    /// <summary>
    /// When set, it is tried first on every token, before any built-in handler.
    /// </summary>
    public TokenParser CustomParser { get; set; }

    /// <summary>
    /// When set, ParseSplitOption runs right after CustomParser; the delegate returns the name and
    /// passes the value out through body.
    /// </summary>
    public ValueSplitter OptionSplitter { get; set; }

    System.EventHandler<ArgumentBase2> SpecWhole;

    /// <summary>
    /// Handles '-x' tokens and splits bundles. With bundling on, each leading letter that Resolver
    /// knows and that takes no arguments becomes its own spec, stopping at the first letter that is
    /// unknown, takes arguments, or is last; that letter gets the rest of the token as its value.
    /// For '-abc' with a and b flag-only this yields a, b, c; for '-ovalue' where o takes a value
    /// it yields o with value 'value'. Returns null when the token is not a short option.
    /// </summary>
    IList<MatchOptions> ParseShortOptions(IList<string> a)
    {
        var b = a[0];
        if (b.Length >= 2 && b[0] == '-' && b[1] != '-')
        {
            var r = new List<MatchOptions>();

            var op = b.Substring(1, 1);
            var rest = b;
            rest = rest.Substring(2);

            for (;;)
            {
                // LongOption is masked out so a bundled letter is matched only as a short name.
                var alternativePair = Resolver.FindMatches(op, options & ~MatchOptions2.LongOption, false);
                if (alternativePair == null ||
                    (options & MatchOptions2.ShortOptionBundling) == 0 ||
                    alternativePair.GetOptions().GetMaxArgumentCount() != 0 ||
                    rest.Length == 0)
                {
                    break;
                }

                var spec = new MatchOptions
                {
                    Pattern = op
                };
                r.Add(spec);

                op = rest.Substring(0, 1);
                rest = rest.Substring(1);
            }

            {
                var spec = new MatchOptions
                {
                    Pattern = op
                };
                // Only the last spec of a bundle records the original token, so the token is
                // tracked once.
                spec.GetExcludes().Add(b);
                if (!string.IsNullOrEmpty(rest)) spec.GetIncludes().Add(rest);
                r.Add(spec);
            }

            a.RemoveAt(0);

            return r;
        }
        return null;
    }

    /// <summary>
    /// Handles '/x' and '/xvalue': the first character after the slash is the name and anything
    /// after it is the value, with no bundling. Returns an empty list rather than null when the
    /// token does not start with '/'.
    /// </summary>
    static IList<MatchOptions> ParseSlashOptions(IList<string> a)
    {
        var r = new List<MatchOptions>();

        var b = a[0];
        if (b.Length >= 2 && b[0] == '/')
        {
            var op = b.Substring(1, 1);
            var rest = b;
            rest = rest.Substring(2);

            var spec = new MatchOptions
            {
                Pattern = op
            };
            if (rest.Length != 0)
                spec.GetIncludes().Add(rest);
            spec.GetExcludes().Add(b);
            r.Add(spec);

            a.RemoveAt(0);
        }

        return r;
    }

    /// <summary>
    /// Handles '--name' and '--name=value'. A bare '--' is shorter than three characters and is
    /// left for ParseRemainder, and '--name=' throws because the value is empty.
    /// </summary>
    static IList<MatchOptions> ParseLongOptions(IList<string> a)
    {
        var r = new List<MatchOptions>();

        var b = a[0];
        if (b.Length >= 3 && b[0] == '-' && b[1] == '-')
        {
            string v = null;
            var eq = b.IndexOf('=');
            string op;
            if (eq != -1)
            {
                op = b.Substring(2, eq - 2);
                v = b;
                var start = eq + 1;
                v = v.Substring(start);
                if (v.Length == 0)
                    throw new CommandLineException(
                        string.Format("Empty value in the option '--{0}'.", op));
            }
            else
            {
                op = b;
                op = op.Substring(2);
            }

            var spec = new MatchOptions
            {
                Pattern = op
            };
            // ResolveOption ANDs these flags with the parser options, so a long token is never
            // matched as a short option.
            spec.SetFlags(~MatchOptions2.ShortOption);
            if (!string.IsNullOrEmpty(v))
                spec.GetIncludes().Add(v);
            spec.GetExcludes().Add(b);
            r.Add(spec);

            a.RemoveAt(0);
        }

        return r;
    }

    /// <summary>
    /// Lets '-name', or '/name' when slash options are on, act as a long option. If the text before
    /// any '=' is a known name with short matching masked out, the token is rewritten and handed to
    /// ParseLongOptions. An '=' at position 1 or 2 skips the check, so '-a=1' stays a short option.
    /// </summary>
    IList<MatchOptions> ParseSingleDashLongOptions(IList<string> a)
    {
        var b = a[0];
        if (b.Length >= 3 &&
            ((b[0] == '-' && b[1] != '-') ||
             ((options & MatchOptions2.ForwardSlashOption) != 0 && b[0] == '/')))
        {
            var eq = b.IndexOf('=');
            if (eq >= 3 || eq == -1)
            {
                string op, v;
                if (eq == -1)
                {
                    op = b;
                    v = op.Substring(1);
                }
                else
                {
                    v = b.Substring(1, eq - 1);
                }

                if (Resolver.FindMatches(v, options & ~MatchOptions2.ShortOption, false) != null)
                {
                    // The first character is dropped whatever it was, so '/name=v' also becomes
                    // '--name=v'.
                    a[0] = "--" + b.Substring(1);
                    return ParseLongOptions(a);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// After a bare '--', every later token becomes a nameless spec carrying that token as its
    /// value. The list is then cleared, so the main loop ends.
    /// </summary>
    static IList<MatchOptions> ParseRemainder(IList<string> a)
    {
        var r = new List<MatchOptions>();

        if (a[0].Equals("--", StringComparison.Ordinal))
        {
            for (var i = 1; i < a.Count; ++i)
            {
                var spec = new MatchOptions();
                spec.GetIncludes().Add(a[i]);
                r.Add(spec);
            }
            a.Clear();
        }

        return r;
    }

    /// <summary>
    /// Looks spec.Pattern up with the parser options narrowed by the spec's own flags, replaces the
    /// pattern with the resolved name, and moves values from args into the spec up to the option's
    /// maximum. An empty pattern returns null. Unknown names throw unless leaveUnresolved is set;
    /// in that case the spec is marked active, and it is also made nameless when modifierConfirmed.
    /// </summary>
    NameFilter2 ResolveOption(MatchOptions spec, IList<string> args, bool leaveUnresolved, bool modifierConfirmed)
    {
        var o = spec.Pattern;
        if (string.IsNullOrEmpty(o))
            return null;

        var op = options & spec.GetFlags();
        NameFilter2 alternativePair = Resolver.FindMatches(o, op, spec.GetPreference().GetValueOrDefault());
        if (alternativePair == null)
        {
            if (leaveUnresolved)
            {
                spec.SetActive(true);
                if (modifierConfirmed)
                    spec.Pattern = null;
                return null;
            }
            // A one-letter name looked up as long only, as from '--x', is retried as a short name
            // so the error can point to the other form.
            if (
                (op & (MatchOptions2.LongOption | MatchOptions2.ShortOption)) == MatchOptions2.LongOption &&
                o.Length == 1)
            {
                var shortOptionAlt = Resolver.FindMatches(o, (op & ~MatchOptions2.LongOption) | MatchOptions2.ShortOption, spec.GetPreference().GetValueOrDefault());
                if (shortOptionAlt != null)
                {
                    var pattern = shortOptionAlt.FirstPattern;
                    throw new CommandLineException(pattern != null
                        ? string.Format(
                            StringTable4.GetString(-661680226),
                            spec,
                            "-" + shortOptionAlt.FirstName,
                            "--" + pattern)
                        : string.Format(
                            "{0}: the apparent '{1}' option is both a short option and a short option group. To resolve the ambiguity, use Intent interface to explicitly specify the intended option nature.",
                            spec,
                            "-" + shortOptionAlt.FirstName));
                }
            }

            throw new CommandLineException(string.Format("{0}: unknown option.", spec));
        }

        var n = alternativePair.GetOptions();
        // A preference not set by the caller is taken from whether the match is a verb, and a
        // terminal match locks the spec.
        if (!spec.GetPreference().HasValue)
            spec.SetPreference(n.IsVerb());

        spec.SetLocked(spec.IsLocked() | n.IsTerminal());

        spec.Pattern = alternativePair.ResolveName(o);

        var minArgs = alternativePair.GetOptions().GetMinArgumentCount(); // min arguments required

        var maxArgs = alternativePair.GetOptions().GetMaxArgumentCount(); // max arguments consumed

        // Values already in the spec count toward the minimum. Example: with a maximum of 2,
        // '--x=a' followed by 'b' and 'c' leaves one slot, so only 'b' is taken and 'c' stays for
        // the next round.
        if (spec.GetIncludes().Count + args.Count >= minArgs)
        {
            // An inline value for an option that takes none is an error.
            if (spec.GetIncludes().Count != 0 && maxArgs == 0)
                throw new CommandLineException(string.Format("{0}: '{1}' cannot have an argument.", spec, spec.GetIncludes()[0]));

            maxArgs -= spec.GetIncludes().Count;
            while (args.Count != 0 && maxArgs-- != 0)
            {
                spec.GetIncludes().Add(args[0]);
                // Each consumed token is also added to the spec's excludes, alongside the token
                // the spec came from.
                spec.GetExcludes().Add(args[0]);
                args.RemoveAt(0);
            }
        }
        else
        {
            throw new CommandLineException(string.Format("{0}: not enough arguments.", spec));
        }

        return alternativePair;
    }

    IList<MatchOptions> ParseSplitOption(IList<string> a)
    {
        MatchOptions spec;

        // An empty name from OptionSplitter means the token is not handled, and null is returned.
        var title = OptionSplitter(a[0], out var body);
        if (string.IsNullOrEmpty(title))
        {
            return null;
        }

        var o = new MatchOptions()
        {
            Pattern = title
        };
        o.GetIncludes().Add(body);
        a.RemoveAt(0);

        spec = o;

        var r = new List<MatchOptions>(1);
        r.Add(spec);

        return r;
    }

    public void AddTokenParsed(System.EventHandler<ArgumentBase2> a) => SpecWhole += a;
    public void RemoveTokenParsed(System.EventHandler<ArgumentBase2> a) => SpecWhole -= a;

    void OnSpecWhole(MatchOptions a)
    {
        var handler = SpecWhole;
        if (handler != null)
            handler(this, new(a));
    }

    /// <summary>
    /// All specs of one batch share a single ArgumentBase2 instance, updated through SetArgument
    /// before each call, so a handler that keeps the argument object sees it change.
    /// </summary>
    void OnSpecWhole(IEnumerable<MatchOptions> a)
    {
        var handler = SpecWhole;
        if (handler != null)
        {
            ArgumentBase2 x = null;
            foreach (var i in a)
            {
                if (x != null)
                    x.SetArgument(i);
                else
                    x = new ArgumentBase2(i);
                handler(this, x);
            }
        }
    }

    public ParseResult Parse(IEnumerable<string> a)
    {
        // Works on a copy of the input, so the caller's sequence is not modified.
        var inputArgs = new List<string>(a);
        var initNargs = inputArgs.Count;

        if (Resolver == null)
            throw new InvalidOperationException("Cli options are undefined.");

        var localData = new ParseContext(this);

        // Handler order sets precedence: single-dash long names are tried before short bundles,
        // and the modifier and remainder handlers come last.
        var optionHandlers = new List<TokenParser>();
        if (CustomParser is not null)
            optionHandlers.Add(CustomParser);
        if (OptionSplitter is not null)
            optionHandlers.Add(ParseSplitOption);
        if ((options & MatchOptions2.LongOption) != 0)
            optionHandlers.Add(CachedParsers.LongOptionParser ??= new TokenParser(ParseLongOptions));
        if ((options & MatchOptions2.SingleDashLongOption) != 0)
            optionHandlers.Add(ParseSingleDashLongOptions);
        if ((options & MatchOptions2.ShortOption) != 0 && (options & MatchOptions2.ShortOptionDash) != 0)
            optionHandlers.Add(ParseShortOptions);
        if ((options & MatchOptions2.ShortOption) != 0 && (options & MatchOptions2.ForwardSlashOption) != 0)
            optionHandlers.Add(CachedParsers.SlashOptionParser ??= new TokenParser(ParseSlashOptions));
        optionHandlers.Add(localData.ParseModifier);
        optionHandlers.Add(CachedParsers.RemainderParser ??= new TokenParser(ParseRemainder));

        var specs = new List<MatchOptions>();
        // Each round tries handlers in order until one changes the token count; a token that no
        // handler consumes becomes an active positional spec.
        while (inputArgs.Count != 0)
        {
            bool terminalSeen = false, sideEffect = false;
            foreach (var optionHandler in optionHandlers)
            {
                var countBefore = inputArgs.Count;
                var parsedSpecs = optionHandler(inputArgs);
                if (parsedSpecs is not null && parsedSpecs.Count != 0)
                {
                    var modifierConfirmed = localData.ConsumeModifier();
                    // Strict mode or a confirmed modifier lets unknown names through instead of
                    // throwing.
                    var leaveUnresolved = IsStrict() || modifierConfirmed;

                    var specPending = new List<string>();
                    int i;
                    // Every spec except the last resolves against an empty list, so only the last
                    // spec of a bundle can take following tokens as values.
                    for (i = 0; i < parsedSpecs.Count - 1; ++i)
                    {
                        ResolveOption(parsedSpecs[i], specPending, leaveUnresolved, modifierConfirmed);
                    }
                    var parsedSpec = ResolveOption(parsedSpecs[i], inputArgs, leaveUnresolved, modifierConfirmed);

                    if (parsedSpec != null)
                        terminalSeen |= parsedSpec.GetOptions().IsTerminal();

                    OnSpecWhole(parsedSpecs);
                    specs.AddRange(parsedSpecs);
                }

                // Any change in count ends the round, even when the handler returned no specs, and
                // the next token starts again from the first handler.
                if (inputArgs.Count != countBefore)
                {
                    sideEffect = true;
                    break;
                }
            }

            if (!sideEffect)
            {
                var r = new MatchOptions();
                r.SetActive(true);
                var spec = r;
                spec.GetIncludes().Add(inputArgs[0]);
                spec.GetExcludes().Add(inputArgs[0]);
                OnSpecWhole(spec);
                specs.Add(spec);
                inputArgs.RemoveAt(0);
            }

            // A terminal option stops parsing, and tokens not yet consumed are left out of the
            // result and of nargs.
            if (terminalSeen)
                break;
        }

        // Generate unique indexes for options that have empty names.
        {
            // Example: for 'a', '--x', 'b', where x takes no value, 'a' gets index 0 and 'b' gets
            // index 1.
            int positionalIndex = 0;
            for (int i = 0; i < specs.Count; ++i)
            {
                if (string.IsNullOrEmpty(specs[i].Pattern))
                    specs[i].SetLevel(positionalIndex++);
            }
        }

        // If auxiliary format was supplied then use it to substitute correct option names.
        if (PositionalNames != null)
        {
            int i = 0;
            for (int r = 0; r < specs.Count; ++r)
            {
                var spec = specs[r];
                // Only specs with a level set are renamed, in list order, so the names must cover
                // every positional spec.
                if (spec.GetLevel() != -1)
                {
                    if (i >= PositionalNames.GetCount())
                        throw new CommandLineException("Auxiliary option name sequence is too short.");
                    spec.Pattern = PositionalNames[i];
                    ++i;
                }
            }
        }

        // With five tokens and three consumed before a terminal option, this gives 5 - 2 = 3;
        // when every token was consumed it equals the input count.
        var nargs = initNargs - inputArgs.Count;
        return new(Resolver, specs.ToArray(), nargs);
    }

    sealed partial class ParseContext
    {
        /// <summary>
        /// A new context is created by each Parse call, so its state does not carry over between
        /// calls.
        /// </summary>
        public ParseContext(CommandLineParser a) => parser = a;

        CommandLineParser parser;

        bool consumed;
    }

    public delegate string ValueSplitter(string title, out string body);

    static class CachedParsers
    {
        public static TokenParser LongOptionParser;

        public static TokenParser SlashOptionParser;

        public static TokenParser RemainderParser;
    }

    public delegate IList<MatchOptions> TokenParser(IList<string> arguments);
}
