using System.Collections.Generic;

partial class CommandLineParser
{
    partial class ParseContext
    {
        /// <summary>
        /// A word without a dash that names a verb of the resolver is taken as that verb; the
        /// verb is resolved on the modifier path, which ConsumeModifier reports once. Any other
        /// token is left for the next handler.
        /// </summary>
        public IList<MatchOptions> ParseModifier(IList<string> a)
        {
            var b = a[0];
            if (b.Length == 0 || b[0] == '-' || parser.Resolver.FindMatches(b, parser.options, true) == null)
                return null;

            var spec = new MatchOptions
            {
                Pattern = b
            };
            spec.SetPreference(true);
            spec.GetExcludes().Add(b);
            a.RemoveAt(0);
            consumed = true;

            return new[] { spec };
        }

        public bool ConsumeModifier()
        {
            var r = consumed;
            consumed = false;
            return r;
        }
    }
}
