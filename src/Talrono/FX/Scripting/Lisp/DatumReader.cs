using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Talrono.FX.Scripting.Lisp
{
    /// <summary>
    /// Reads Lisp data from text: lists, strings, numbers, <c>#t</c>/<c>#f</c>, symbols, the quote
    /// prefixes and <c>;</c> comments.
    /// </summary>
    static class DatumReader
    {
        /// <summary>
        /// Reads the next datum, or returns null at the end of the input.
        /// </summary>
        public static object Read(TextReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            if (!SkipBlank(reader))
                return null;

            return ReadDatum(reader);
        }

        /// <summary>
        /// Skips white space and comments; false at the end of the input.
        /// </summary>
        static bool SkipBlank(TextReader reader)
        {
            for (; ; )
            {
                int c = reader.Peek();
                if (c == -1)
                    return false;
                if (c == ';')
                {
                    reader.ReadLine();
                    continue;
                }
                if (!char.IsWhiteSpace((char)c))
                    return true;
                reader.Read();
            }
        }

        static object ReadDatum(TextReader reader)
        {
            char c = (char)reader.Read();
            switch (c)
            {
                case '(':
                    return ReadList(reader);
                case ')':
                    throw new LispSyntaxException("Unexpected \")\".");
                case '"':
                    return ReadString(reader);
                case '\'':
                    return Prefixed(reader, ReservedNames.Quote);
                case '`':
                    return Prefixed(reader, ReservedNames.Quasiquote);
                case ',':
                    if (reader.Peek() == '@')
                    {
                        reader.Read();
                        return Prefixed(reader, ReservedNames.UnquoteSplicing);
                    }
                    return Prefixed(reader, ReservedNames.Unquote);
                default:
                    return ReadAtom(c, reader);
            }
        }

        static object Prefixed(TextReader reader, string name)
        {
            if (!SkipBlank(reader))
                throw new LispSyntaxException("Unexpected end of input.");
            return new List<object> { Symbol.Intern(name), ReadDatum(reader) };
        }

        static List<object> ReadList(TextReader reader)
        {
            var list = new List<object>();
            for (; ; )
            {
                if (!SkipBlank(reader))
                    throw new LispSyntaxException("Unexpected end of input in a list.");
                if (reader.Peek() == ')')
                {
                    reader.Read();
                    return list;
                }
                list.Add(ReadDatum(reader));
            }
        }

        static string ReadString(TextReader reader)
        {
            var text = new StringBuilder();
            for (; ; )
            {
                int c = reader.Read();
                if (c == -1)
                    throw new LispSyntaxException("Unexpected end of input in a string.");
                if (c == '"')
                    return text.ToString();
                if (c == '\\')
                {
                    c = reader.Read();
                    switch (c)
                    {
                        case -1:
                            throw new LispSyntaxException("Unexpected end of input in a string.");
                        case 'n':
                            c = '\n';
                            break;
                        case 't':
                            c = '\t';
                            break;
                        case 'r':
                            c = '\r';
                            break;
                    }
                }
                text.Append((char)c);
            }
        }

        static object ReadAtom(char first, TextReader reader)
        {
            var text = new StringBuilder().Append(first);
            for (; ; )
            {
                int c = reader.Peek();
                if (c == -1 || char.IsWhiteSpace((char)c) || c == '(' || c == ')' || c == '"' || c == ';')
                    break;
                text.Append((char)reader.Read());
            }

            string atom = text.ToString();
            if (atom == "#t")
                return true;
            if (atom == "#f")
                return false;
            if (int.TryParse(atom, NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out int integer))
                return integer;
            if ((char.IsDigit(first) || ((first == '-' || first == '+' || first == '.') && atom.Length > 1)) &&
                double.TryParse(atom, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out double number))
                return number;

            return Symbol.Intern(atom);
        }
    }
}
