using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Talrono.FX.Scripting.Lisp
{
    using Console = System.Console;

    /// <summary>
    /// Provides an environment to evaluate Lisp code.
    /// </summary>
    public class LispMachine
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LispMachine"/> class.
        /// </summary>
        public LispMachine(LispMachine parentMachine)
        {
            // With no parent the environment stays unset and is created on first access from the
            // cached shared environment.
            if (parentMachine != null)
            {
                // The child environment wraps the parent's, so definitions made here land in the
                // child rather than the parent.
                Environment = new LispEnvironment(parentMachine.Environment);
            }
        }

        /// <summary>
        /// The environment of the Lisp machine.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LispEnvironment? m_Environment;

        /// <summary>
        /// Gets or sets the environment of the Lisp machine.
        /// </summary>
        public LispEnvironment Environment
        {
            // The first read creates a new environment layered over the cached one, so several
            // machines without a parent each get their own top layer.
            get => m_Environment ?? (m_Environment = new LispEnvironment(LispEnvironmentCache.GetEnvironment()));
            set => m_Environment = value;
        }

        /// <summary>
        /// Evaluates the specified Lisp <paramref name="expression"/>.
        /// </summary>
        /// <param name="expression">The Lisp expression to evaluate.</param>
        /// <returns>The result of Lisp expression evaluation.</returns>
        public object? Evaluate(object? expression) => ListProcessor(expression, Environment);

        /// <summary>
        /// Strings and string builders are read as source text and every form in them is evaluated;
        /// any other object is evaluated as a single datum.
        /// </summary>
        private static object? ListProcessor(object? expression, LispEnvironment environment)
        {
            if (expression is StringBuilder sb)
                expression = sb.ToString();

            if (expression is String sourceCode)
                return LispRepl.EvaluateText(sourceCode, environment);

            return LispEvaluator.EvaluateValue(expression, environment);
        }

        /// <summary>
        /// Visualizes the specified value as a string.
        /// </summary>
        /// <param name="value">The value to visualize.</param>
        public string? Visualize(object? value)
        {
            var sw = new StringWriter();
            LispRepl.Visualize(value, sw);
            return sw.ToString();
        }
    }

    /// <summary>
    /// Indicates that a method parameter is an optional Lisp function's argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class LispOptionalArgumentAttribute : Attribute
    {
        /// <summary>
        /// Initializes a <see cref="LispOptionalArgumentAttribute" />.
        /// </summary>
        public LispOptionalArgumentAttribute(string keyword)
        {
            m_Keyword = keyword;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string m_Keyword;

        /// <summary>
        /// Gets the keyword.
        /// </summary>
        public string Keyword => m_Keyword;
    }

    /// <summary>
    /// Runs a read-eval-print loop over the machine's environment, writing colored output only when
    /// the writer is an unredirected console.
    /// </summary>
    public class LispRepl
    {
        private const string ExitKeyword = "exit";

        /// <summary>
        /// Initializes a new instance of the <see cref="LispRepl"/> class.
        /// </summary>
        public LispRepl(LispMachine machine)
        {
            m_Machine = machine ?? throw new ArgumentNullException(nameof(machine));
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly LispMachine m_Machine;

        /// <summary>
        /// The input source of the LISP REPL.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextReader? m_InputReader;

        /// <summary>
        /// Gets or sets the input source of the LISP REPL.
        /// </summary>
        public TextReader InputReader
        {
            // Falls back to the console input on first access when no reader was assigned.
            get => m_InputReader ?? (m_InputReader = Console.In);
            set => m_InputReader = value ?? throw new ArgumentNullException(nameof(value));
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextWriter? m_OutputWriter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool m_IsOutputConsole;
        /// <summary>
        /// Gets or sets the output target of the LISP REPL.
        /// </summary>
        public TextWriter OutputWriter
        {
            get
            {
                if (m_OutputWriter is null)
                {
                    m_OutputWriter = Console.Out;
                    // Color and cursor checks are only meaningful on a real console, so
                    // redirection turns them off.
                    m_IsOutputConsole = !Console.IsOutputRedirected;
                }

                return m_OutputWriter;
            }

            set
            {
                if (value is null)
                    throw new ArgumentNullException(nameof(value));

                // Ignore if the new value is the same as the old value.
                if (ReferenceEquals(m_OutputWriter, value))
                    return;

                m_OutputWriter = value;

                // The console flag can only be cleared here, never set, so once a non-console
                // writer is assigned, coloring stays off even if the console writer is assigned
                // again.
                if (m_IsOutputConsole)
                    m_IsOutputConsole = ReferenceEquals(m_OutputWriter, Console.Out) && !Console.IsOutputRedirected;
            }
        }

        /// <summary>
        /// The error writer.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TextWriter? m_ErrorWriter;

        /// <summary>
        /// A flag which indicates that the error writer is a console.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool m_IsErrorConsole;

        /// <summary>
        /// Gets or sets the error target of the LISP REPL.
        /// </summary>
        public TextWriter ErrorWriter
        {
            get
            {
                if (m_ErrorWriter is null)
                {
                    m_ErrorWriter = Console.Error;
                    m_IsErrorConsole = !Console.IsErrorRedirected;
                }

                return m_ErrorWriter;
            }

            set
            {
                if (value is null)
                    throw new ArgumentNullException(nameof(value));

                if (ReferenceEquals(m_ErrorWriter, value))
                    return;

                m_ErrorWriter = value;

                // Same one-way rule as the output writer: assigning the console error stream back
                // does not restore coloring.
                if (m_IsErrorConsole)
                    m_IsErrorConsole = ReferenceEquals(m_ErrorWriter, Console.Error) && !Console.IsErrorRedirected;
            }
        }

        /// <summary>
        /// Runs this LISP REPL.
        /// </summary>

        public void Run()
        {
            var environment = m_Machine.Environment;

            // The previous binding of the exit name in this scope is saved so the finally block
            // can restore it after the loop.
            object? oldExitKeywordValue = null;
            bool exitKeywordWasDefined = environment.Defines(ExitKeyword) && environment.TryGetValue(
                ExitKeyword,
                out oldExitKeywordValue);

            try
            {
                // Override the existing exit keyword.
                environment.DefineFunction(ExitKeyword, (Func<object?>)GetOutputWriter);

                while (true)
                {
                    WritePrompt();

                    // A null datum ends the loop, which is how end of input stops the REPL.
                    object? datum = DatumReader.Read(InputReader);
                    if (datum is null)
                        break;

                    object? result;
                    try
                    {
                        result = LispEvaluator.EvaluateValue(datum, environment);
                    }
                    catch (Exception ex)
                    {
                        WriteError(ex.Message);
                        // The rest of the current line is discarded after an error so the loop
                        // does not resume partway through the failed input.
                        InputReader.ReadLine();
                        continue;
                    }

                    // The exit function answers the output writer: (exit) or exit ends the loop.
                    if (ReferenceEquals(result, OutputWriter) || Equals(result, (Func<object?>)GetOutputWriter))
                        break;

                    // Null results print nothing, so forms that yield null leave only the next
                    // prompt.
                    if (result != null)
                        WriteOutput(result);
                }
            }
            finally
            {
                // The environment is returned to its earlier state: the binding is removed if it
                // did not exist before, otherwise the saved value is put back.
                if (!exitKeywordWasDefined)
                {
                    environment.Remove(ExitKeyword);
                }
                else
                {
                    environment[ExitKeyword] = oldExitKeywordValue;
                }
            }
        }

        /// <summary>
        /// Writes a command prompt.
        /// </summary>
        protected virtual void WritePrompt()
        {
            TextWriter output = OutputWriter;

            if (m_IsOutputConsole)
            {
                // On a console, a new line is started first if earlier output left the cursor
                // mid-line, so the prompt always begins at column zero.
                if (Console.CursorLeft != 0)
                {
                    output.WriteLine();
                }
            }

            output.Write(": ");
        }

        /// <summary>
        /// Writes an error.
        /// </summary>
        /// <param name="message">The error message.</param>
        protected virtual void WriteError(string message)
        {
            bool isErrorConsole = false;

            TextWriter output = ErrorWriter;
            if (m_IsErrorConsole)
            {
                isErrorConsole = true;
                // Color is only changed when writing to an unredirected console and is reset after
                // the message.
                Console.ForegroundColor = ConsoleColor.Red;
            }

            output.Write("* ");
            output.WriteLine(message);

            if (isErrorConsole)
                Console.ResetColor();
        }

        /// <summary>
        /// Writes an evaluation result.
        /// </summary>
        protected virtual void WriteOutput(object? result)
        {
            TextWriter output = OutputWriter;

            bool isConsole = m_IsOutputConsole;
            if (isConsole)
            {
                Console.ForegroundColor = ConsoleColor.Green;
            }

            Visualize(result, output);
            output.WriteLine();

            if (isConsole)
                Console.ResetColor();
        }

        /// <summary>
        /// Writes a Lisp Machine logo.
        /// </summary>
        public virtual void WriteLogo()
        {
            TextWriter output = OutputWriter;

            bool isConsole = m_IsOutputConsole;
            if (isConsole)
            {
                Console.ForegroundColor = ConsoleColor.Green;
            }

            output.Write(@"      _ _        Talrono.FX.Scripting.Lisp");
            if (isConsole)
            {
                Console.ForegroundColor = ConsoleColor.White;
            }

            // Both assembly attributes must be present, because the null-forgiving operator turns
            // a missing one into an exception here.
            var attribute = typeof(LispMachine).Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()!;
            Version version = new Version(attribute.Version);
            output.Write("\r\n _(_)_(_)     LISP virtual machine\r\n(_)_/\\   v", version.ToString(3));

            if (isConsole)
                Console.ForegroundColor = ConsoleColor.DarkGray;

            output.Write(typeof(LispMachine).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()!.Copyright);

            if (isConsole)
                Console.ResetColor();

            output.WriteLine();
        }

        /// <summary>
        /// Every datum in the text is evaluated in order and only the last result is returned;
        /// empty text returns null.
        /// </summary>
        internal static object? EvaluateText(string text, LispEnvironment environment)
        {
            var reader = new StringReader(text);
            object? result = null;

            while (true)
            {
                object? datum = DatumReader.Read(reader);
                if (datum == null)
                    break;

                result = LispEvaluator.EvaluateValue(datum, environment);
            }

            return result;
        }

        /// <summary>
        /// Visualizes the specified value.
        /// </summary>
        /// <param name="value">The value to visualize.</param>
        protected internal static void Visualize(object? value, TextWriter textWriter)
        {
            // Prints the value in Lisp notation to the given writer.
            var lispWriter = new LispWriter();
            lispWriter.SetOutput(textWriter);
            lispWriter.Write2(value);
        }

        private object? GetOutputWriter() => OutputWriter;
    }
}
