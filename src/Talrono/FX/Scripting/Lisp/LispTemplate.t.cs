/*
 * Expands a text template in which a marker character, '@' here, switches between literal text and
 * Lisp code. Parse lazily splits the reader into segments of alternating kind. Render binds each
 * run of literal text to a generated variable in the machine's environment and builds a progn form
 * that names those variables and inlines the code in template order. The machine evaluates that
 * form, nested object arrays in the result are flattened, non-null items are written out, and
 * every generated variable is removed afterwards, even on failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Talrono.FX.Scripting.Lisp
{
    /// <summary>
    /// Provides functions to provess LISP templates.
    /// </summary>
    public static class LispTemplate
    {
        /// <summary>
        /// Parses the specified template and produces a sequence of segments.
        /// </summary>
        private static IEnumerable<TemplateSegment> Parse(System.IO.TextReader template, char lispMarker)
        {
            // Text starts as literal until the first lone marker switches to code.
            bool lisp = false;
            var buffer = new StringBuilder();

            for (; ;)
            {
                int r = template.Read();
                if (r == -1)
                    break;

                char c = (char)r;
                if (c == lispMarker)
                {
                    // A doubled marker is an escape: both characters are consumed without
                    // switching kind, and only literal text keeps one marker.
                    if (template.Peek() == lispMarker)
                    {
                        template.Read();
                        if (!lisp)
                            buffer.Append(lispMarker);
                        // ..else continue execution and ignore the escaped marker, not putting
                        // it to the output. Example:
                        // abc@@xyz => abcxyz (LISP: abc).
                    }
                    else
                    {
                        // A lone marker closes the buffered segment under the current kind; with
                        // an empty buffer, as when the template opens with the marker, no segment
                        // is produced but the kind still flips.
                        if (buffer.Length > 0)
                        {
                            yield return new TemplateSegment(lisp ? SegmentKind.Lisp : SegmentKind.Standard, buffer.ToString());
                            buffer.Clear();
                        }

                        lisp = !lisp;
                    }
                }
                else
                {
                    buffer.Append(c);
                }
            }

            // Text after the last marker is flushed under the current kind, so an unclosed code
            // section still becomes a Lisp segment.
            if (buffer.Length > 0)
            {
                yield return new TemplateSegment(lisp ? SegmentKind.Lisp : SegmentKind.Standard, buffer.ToString());
            }
        }

        private static IEnumerable<object?> Evaluate(IEnumerable<TemplateSegment> segments, LispMachine machine, List<string> generatedVariables)
        {
            // Render runs eagerly here, so variables are bound and recorded before any output is
            // written.
            var code = Render(segments, machine, generatedVariables);
            return Evaluate(machine.Evaluate(code));
        }

        private static IEnumerable<object?> Evaluate(object? a)
        {
            return Execute();

            // Flattens nested object arrays depth-first, so ["a", ["b", "c"]] yields a, b, c; any
            // other value, null included, is yielded as one item.
            IEnumerable<object?> Execute()
            {
                if (a is object[] array)
                {
                    foreach (var element in array)
                        foreach (var x in Evaluate(element))
                            yield return x;
                }
                else
                {
                    yield return a;
                }
            }
        }

        /// <summary>
        /// Renders the new LISP code that contains all LISP expressions of the specified template encapsulated in a <c>progn</c> form.
        /// </summary>
        private static string Render(IEnumerable<TemplateSegment> segments, LispMachine machine, List<string> generatedVariables)
        {
            var lispWriter = new StringWriter(NumberFormatInfo.InvariantInfo);
            lispWriter.WriteLine("(progn");

            var buffer = new List<object?>();

            // Literal segments wait in the buffer until code arrives; the pending text is then
            // bound as an array to a new variable whose name is written just before the code. For
            // "Hi @(f)@!" the form lists a generated name bound to ["Hi "], then (f), then a
            // second generated name bound to ["!"].
            foreach (var segment in segments)
            {
                if (segment.Type == SegmentKind.Standard)
                {
                    buffer.Add(segment.Value);
                }
                else if (segment.Type == SegmentKind.Lisp)
                {
                    // The buffer is empty when the template opens with code, so no variable
                    // precedes it.
                    if (buffer.Count > 0)
                    {
                        string variableName = ObtainVariableName(machine);
                        generatedVariables.Add(variableName);
                        machine.Environment[variableName] = buffer.ToArray();
                        buffer.Clear();
                        lispWriter.Write(variableName);
                        lispWriter.Write(' ');
                    }

                    lispWriter.Write(segment.Value);
                    lispWriter.Write(' ');
                }
            }

            // Text after the last code segment gets its own variable so it still appears in the
            // form.
            if (buffer.Count > 0)
            {
                string variableName = ObtainVariableName(machine);
                generatedVariables.Add(variableName);
                machine.Environment[variableName] = buffer.ToArray();
                buffer.Clear();
                lispWriter.Write(variableName);
                lispWriter.Write(' ');
            }

            lispWriter.Write(')');

            return lispWriter.ToString();
        }

        private static string ObtainVariableName(LispMachine machine)
        {
            // The name comes from evaluating (gensym) on the template's own machine and is turned
            // into text for the code.
            var variable = machine.Evaluate("(gensym)");
            return variable!.ToString();
        }

        /// <summary>
        /// Evaluates the specified LISP template.
        /// </summary>
        public static void Evaluate(System.IO.TextReader template, System.IO.TextWriter output, LispMachine machine)
        {
            if (template == null)
                throw new ArgumentNullException(nameof(template));
            if (output == null)
                throw new ArgumentNullException(nameof(output));
            if (machine == null)
                throw new ArgumentNullException(nameof(machine));

            var segments = Parse(template, '@');
            var generatedVariables = new List<string>();
            try
            {
                // Enumeration happens inside the try, so the lazily parsed template is read and
                // every item written before cleanup runs.
                foreach (object? item in Evaluate(segments, machine, generatedVariables))
                {
                    if (item != null)
                    {
                        // Null items are skipped; non-string values go through
                        // TextWriter.Write(object), which formats them with the writer's format
                        // provider.
                        if (item is string s)
                            output.Write(s);
                        else
                            output.Write(item);
                    }
                }
            }
            finally
            {
                // Clean-up phase
                var env = machine.Environment;

                // Removing each recorded name keeps the literal text arrays out of the machine's
                // environment after the call, including names recorded before a failure.
                foreach (string variableName in generatedVariables)
                {
                    env.Remove(variableName);
                }
            }
        }

        /// <summary>
        /// Evaluates the specified LISP template and returns an output of the evaluation process.
        /// </summary>
        public static string Evaluate(IFormatProvider? formatProvider, string template, LispMachine machine)
        {
            if (template == null)
                throw new ArgumentNullException(nameof(template));
            if (machine == null)
                throw new ArgumentNullException(nameof(machine));

            var input = new StringReader(template);
            // A null formatProvider leaves the StringWriter on the current culture for formatting
            // non-string results.
            var output = new StringWriter(formatProvider);

            Evaluate(input, output, machine);

            return output.ToString();
        }

        /// <summary>
        /// Evaluates the specified LISP template and returns an output of the evaluation process.
        /// </summary>
        public static string Evaluate(string template, LispMachine machine)
        {
            return Evaluate(null, template, machine);
        }

        /// <summary>
        /// Pairs a segment kind with its text; Parse always supplies a string.
        /// </summary>
        private struct TemplateSegment
        {
            public TemplateSegment(SegmentKind type, object? value)
            {
                m_Type = type;
                m_Value = value;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly SegmentKind m_Type;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly object? m_Value;

            public SegmentKind Type => m_Type;

            public object? Value => m_Value;
        }

        private enum SegmentKind : byte
        {
            Standard = 0,
            Lisp = 1
        }
    }
}
