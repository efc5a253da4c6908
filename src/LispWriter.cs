/*
 * Serializes Lisp data as S-expression text to a settable TextWriter, which must be set before
 * writing. It recurses through chained lists and other collections and picks a textual form for
 * each value type. Quote mode adds a leading quote only at the outermost level, which the shared
 * depth counter tracks. Escape mode controls whether strings are written with surrounding quotes.
 */
using System;
using System.Collections;
using System.IO;

sealed class LispWriter
{
    TextWriter output;
    /// <summary>
    /// Nesting level of open lists; WriteQuote reads it so that only top-level values get a quote.
    /// </summary>
    int depth;
    bool quoteMode = true;
    bool escapeStrings = true;

    public LispWriter()
    {
    }

    public TextWriter GetOutput()
    { return output; }
    public void SetOutput(TextWriter value)
    { output = value; }

    public bool GetQuoteMode()
    { return quoteMode; }
    public void SetQuoteMode(bool value)
    { quoteMode = value; }

    public bool GetEscapeStrings()
    { return escapeStrings; }
    public void SetEscapeStrings(bool value)
    { escapeStrings = value; }

    void BeginList()
    {
        // The quote is written before depth increases, so a nested list prints as '(a (b)), with a
        // quote on the outer list only.
        WriteQuote();

        ++depth;
        GetOutput().Write("(");
    }

    void EndList()
    {
        GetOutput().Write(")");
        --depth;
    }

    void WriteQuote()
    {
        if (!GetQuoteMode())
            return;

        if (depth != 0)
            return;

        GetOutput().Write('\'');
    }

    /// <summary>
    /// The type checks run in order and the first match wins. String is tested before IEnumerable
    /// because a string would otherwise print as a list of characters. Every path writes to the
    /// output, so a null output writer makes this throw.
    /// </summary>
    public void Write2(object value)
    {
        var writer = GetOutput();

        { // Handle cons.
            var list = value as ChainedList;
            if (list != null)
            {
                BeginList();
                var node = list;
                bool first = true;
                do
                {
                    if (first)
                        first = false;
                    else
                    {
                        writer.Write(' ');
                        // Only the last node's value is preceded by the marker text, which comes
                        // right after its separating space.
                        if (node.GetNext() == null)
                            writer.Write("@do");
                    }
                    Write2(node.GetValue());
                    node = node.GetNext();
                }
                while (node != null);
                EndList();

                return;
            }
        }

        { // Handle symbol.
            var symbol = value as Symbol;
            if (symbol != null)
            {
                WriteQuote();
                writer.Write(symbol.GetName());
                return;
            }
        }

        { // Handle boolean.
            // The as cast to Nullable<bool> yields null for anything that is not a boxed bool, so
            // HasValue also serves as the type test.
            var nullable = value as Nullable<bool>;
            if (nullable.HasValue)
            {
                writer.Write('#');
                writer.Write(nullable.Value ? 't' : 'f');
                return;
            }
        }

        { // Handle string.
            var str = value as string;
            if (str != null)
            {
                if (GetEscapeStrings())
                {
                    writer.Write('\"');
                    foreach (var ch in str)
                    {
                        // Only double quotes are escaped, and backslashes pass through unchanged,
                        // so the text a"b comes out as "a\"b".
                        if (ch == '\"')
                            writer.Write('\\');
                        writer.Write(ch);
                    }
                    writer.Write('\"');
                }
                else
                    writer.Write(str);

                return;
            }
        }

        { // Handle collection.
            var xt = value as IEnumerable;
            if (xt != null)
            {
                BeginList();
                bool first = true;
                foreach (var x in xt)
                {
                    if (first)
                        first = false;
                    else
                        writer.Write(' ');
                    Write2(x);
                }
                EndList();

                return;
            }
        }

        { // Circuit to Write a scalar.
            var nullable = value as Nullable<double>;
            if (nullable.HasValue)
            {
                // The invariant culture keeps the decimal point, so 1.5 prints as 1.5 even where
                // the current culture uses a comma.
                writer.Write(nullable.Value.ToString(
                    System.Globalization.NumberFormatInfo.InvariantInfo));
                return;
            }
        }

        {
            var nullable = value as Nullable<float>;
            if (nullable.HasValue)
            {
                writer.Write(nullable.Value.ToString(
                    System.Globalization.NumberFormatInfo.InvariantInfo));
                return;
            }
        }

        {
            var nullable = value as Nullable<decimal>;
            if (nullable.HasValue)
            {
                writer.Write(nullable.Value.ToString(
                    System.Globalization.NumberFormatInfo.InvariantInfo));
                return;
            }
        }

        if (value is Delegate)
        {
            writer.Write("Function");
            return;
        }

        // Remaining values, such as boxed integers or null, go through TextWriter.Write(object),
        // which writes ToString() and writes nothing for null.
        writer.Write(value);
    }
}
