/*
 * Launches a tool executable with the single argument "b64" and feeds it the input string, UTF-8
 * encoded and then Base64 encoded, through redirected standard input. It returns the tool's exit
 * code. The synchronous and asynchronous entry points share CreateProcess. EscapeArgument
 * separately formats a string as a PowerShell here-string literal.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Talrono.FX.Diagnostics;

internal static class ProcessRunner
{
    public static int RunProcess(
        IReleaseInfo tool,
        string input,
        ConsoleContext? context)
    {
        Talrono.FX.ExceptionPolyfills.ThrowIfNull(tool);
        Talrono.FX.ExceptionPolyfills.ThrowIfNull(input);

        using var process = CreateProcess(tool, context);
        process.Start();

        var inputWriter = process.StandardInput;
        inputWriter.Write(Convert.ToBase64String(Encoding.UTF8.GetBytes(input)));
        // Closing standard input signals end of input to the tool; waiting before that could hang
        // a tool that reads until end of stream.
        inputWriter.Close();

        process.WaitForExit();
        return process.ExitCode;
    }

    public static async Task<int> RunProcessAsync(
        IReleaseInfo tool,
        string input,
        ConsoleContext? context,
        CancellationToken cancellationToken)
    {
        Talrono.FX.ExceptionPolyfills.ThrowIfNull(tool);
        Talrono.FX.ExceptionPolyfills.ThrowIfNull(input);

        using var process = CreateProcess(tool, context);
        process.Start();

        var inputWriter = process.StandardInput;

        await inputWriter.WriteAsync(Convert.ToBase64String(Encoding.UTF8.GetBytes(input))).ConfigureAwait(false);
        await inputWriter.FlushAsync().ConfigureAwait(false);
        inputWriter.Close();

        // Cancellation ends the wait with an exception, and the using declaration still disposes
        // the process.
        await process.WaitForExitAsync(cancellationToken).ConfigureAwait(false);
        return process.ExitCode;
    }

    static Process CreateProcess(IReleaseInfo tool, ConsoleContext? context)
    {
        // An interactive console context is rejected before any process is created.
        if (context != null && context.IsInteractive())
            throw new NotImplementedException();

        var process = new Process();

        var psi = process.StartInfo;
        // The executable path is the tool's FilePath applied to its release number; for
        // RelativeToolPath that joins its base directory with its relative path.
        psi.FileName = tool.FilePath(tool.GetReleaseNumber());
        psi.Arguments = "b64";
        psi.UseShellExecute = false;
        psi.CreateNoWindow = true;
        psi.RedirectStandardInput = true;

        return process;
    }

    /// <summary>
    /// Encodes <see langword="string"/> in PowerShell format.
    /// </summary>
    public static string? EscapeArgument(string? s)
    {
        if (s == null)
            return EmptyArgument();

        // Builds @" newline, text, newline "@, with a backtick before each double quote, dollar
        // sign and backtick. Example: a$b becomes the body a`$b.
        var sb = new StringBuilder("@\"");
        sb.AppendLine();

        for (int i = 0; i < s.Length; i++)
        {
            var ch = s[i];
            switch (ch)
            {
                case '"':
                case '$':
                case '`':
                    sb.Append('`');
                    break;
            }
            sb.Append(ch);
        }

        return sb.AppendLine().Append("\"@").ToString();
    }

    public static string EmptyArgument() => "$null";
}
