using System.Collections.Generic;
using System.Text;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// Builds and splits command lines with the quoting rules of the Windows command line parser,
    /// which Mono and .NET follow for <see cref="System.Diagnostics.ProcessStartInfo.Arguments"/>.
    /// </summary>
    public static class CommandLine
    {
        /// <summary>
        /// Joins the arguments with spaces, quoting those that hold a space, a tab or a quote and
        /// escaping quotes and the backslashes before them.
        /// </summary>
        public static string Build(params string[] arguments) => Build((IEnumerable<string>)arguments);

        public static string Build(IEnumerable<string> arguments)
        {
            var sb = new StringBuilder();
            foreach (var argument in arguments)
            {
                if (sb.Length != 0)
                    sb.Append(' ');
                AppendArgument(sb, argument ?? string.Empty);
            }
            return sb.ToString();
        }

        static void AppendArgument(StringBuilder sb, string argument)
        {
            if (argument.Length != 0 && argument.IndexOfAny(new[] { ' ', '\t', '\n', '"' }) < 0)
            {
                sb.Append(argument);
                return;
            }

            sb.Append('"');
            int backslashes = 0;
            foreach (char c in argument)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
        }

        /// <summary>
        /// Splits a command line into its arguments, undoing the quoting of <see cref="Build"/>.
        /// </summary>
        public static IEnumerable<string> Split(string commandLine)
        {
            var current = new StringBuilder();
            bool inQuotes = false;
            bool hasArgument = false;
            int i = 0;
            while (i < commandLine.Length)
            {
                char c = commandLine[i];
                if (c == '\\')
                {
                    int start = i;
                    while (i < commandLine.Length && commandLine[i] == '\\')
                        i++;
                    int count = i - start;
                    if (i < commandLine.Length && commandLine[i] == '"')
                    {
                        current.Append('\\', count / 2);
                        if (count % 2 == 1)
                        {
                            current.Append('"');
                            i++;
                        }
                    }
                    else
                    {
                        current.Append('\\', count);
                    }
                    hasArgument = true;
                    continue;
                }

                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    hasArgument = true;
                }
                else if ((c == ' ' || c == '\t') && !inQuotes)
                {
                    if (hasArgument)
                        yield return current.ToString();
                    current.Clear();
                    hasArgument = false;
                }
                else
                {
                    current.Append(c);
                    hasArgument = true;
                }
                i++;
            }

            if (hasArgument)
                yield return current.ToString();
        }
    }
}
