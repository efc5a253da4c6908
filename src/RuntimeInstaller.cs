/*
 * Runs an external tool, located through the runtime entry for the chosen architecture, to install
 * components. Each Install method builds its argument list in a fixed order: a command word and
 * its operands, then, depending on the method, flag switches from the enabled/forced/quiet
 * settings, version and channel switches and a level switch, and finally two trailing arguments.
 * RunTool starts the tool hidden, collects standard output and error, and waits for it to exit, so
 * each Install method blocks despite its name. A cancelled token kills the tool and surfaces as
 * cancellation. A start failure or a non-zero exit becomes an InstallException that carries the
 * tool's normalized output when there is any.
 */
using Talrono.FX;
using Talrono.FX.Diagnostics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

sealed partial class RuntimeInstaller : IInstallOptions
{
    public RuntimeInstaller(IRuntimeEntry entry)
    {
        m_Entry = entry;
        // Defaults to the OS architecture. SetArchitecture changes which tool build RunTool looks
        // up.
        m_Architecture = RuntimeInformation.OSArchitecture;
    }

    readonly IRuntimeEntry m_Entry;
    Architecture m_Architecture;
    bool m_Enabled;
    bool m_Forced;
    bool m_Quiet;

    public IRuntimeEntry GetEntry() => m_Entry;

    public Architecture GetArchitecture() => m_Architecture;

    public void SetArchitecture(Architecture architecture) => m_Architecture = architecture;

    public bool IsEnabled() => m_Enabled;

    public void SetEnabled(bool value) => m_Enabled = value;

    public bool IsForced() => m_Forced;

    public void SetForced(bool value) => m_Forced = value;

    public bool IsQuiet() => m_Quiet;

    public void SetQuiet(bool value) => m_Quiet = value;

    public string? Version { get; set; }

    public string? Channel { get; set; }

    public void InstallAsync(string name, bool useLevel, int? level, CancellationToken cancellationToken)
    {
        ExceptionPolyfills.ThrowIfNull(name, TextTable.GetString(1291590181));
        // The level is optional, but when given it must lie between 1 and 3 inclusive.
        if (level.HasValue)
        {
            int value = level.GetValueOrDefault();
            ExceptionPolyfills.ThrowIfLessThan(value, 1, TextTable.GetString(1291590162));
            ExceptionPolyfills.ThrowIfGreaterThan(value, 3, TextTable.GetString(1291590162));
        }

        // The capacity is only an initial hint. The helpers below append further arguments in the
        // order the tool receives them.
        var arguments = new List<string>(2) { TextTable.GetString(1291586747), name };
        AddFlagArguments(arguments);
        AddVersionArguments(arguments, name);
        AddLevelArgument(arguments, useLevel, level);
        AddTrailingArguments(arguments);
        RunTool(arguments, cancellationToken);
    }

    public void InstallNamedAsync(string name, CancellationToken cancellationToken)
    {
        ExceptionPolyfills.ThrowIfNull(name, TextTable.GetString(1291590181));

        var arguments = new List<string>(2) { TextTable.GetString(1291586733), name };
        AddFlagArguments(arguments);
        AddVersionArguments(arguments, name);
        AddTrailingArguments(arguments);
        RunTool(arguments, cancellationToken);
    }

    public void InstallEnabledAsync(bool useLevel, CancellationToken cancellationToken)
    {
        var arguments = new List<string>(1) { TextTable.GetString(1291590147) };
        // This command always passes a null level, so with useLevel true it gets the fixed level
        // switch rather than a numbered one.
        AddLevelArgument(arguments, useLevel, null);
        AddTrailingArguments(arguments);
        RunTool(arguments, cancellationToken);
    }

    public void InstallVersionAsync(int? value, CancellationToken cancellationToken)
    {
        var arguments = new List<string>(1) { TextTable.GetString(1291590262) };
        // Without a value, only the command word and trailing arguments are passed. The number is
        // written with invariant digits so the current culture can't alter it.
        if (value.HasValue)
            arguments.Add(value.GetValueOrDefault().ToString(NumberFormatInfo.InvariantInfo));
        AddTrailingArguments(arguments);
        RunTool(arguments, cancellationToken);
    }

    void AddFlagArguments(IList<string> arguments)
    {
        if (IsEnabled())
            arguments.Add(TextTable.GetString(1291590253));
        if (IsForced())
            arguments.Add(TextTable.GetString(1291590224));
        if (IsQuiet())
            arguments.Add(TextTable.GetString(1291590209));
    }

    void AddVersionArguments(IList<string> arguments, string name)
    {
        string? version = Version;
        if (!string.IsNullOrEmpty(version))
        {
            // The version switch is skipped when the name ends with a particular text-table suffix
            // (compared case-insensitively), but the channel switch is still added.
            if (!name.EndsWith(TextTable.GetString(1291591099), StringComparison.OrdinalIgnoreCase))
                arguments.Add(TextTable.GetString(1291591072) + version);
        }

        string? channel = Channel;
        if (!string.IsNullOrEmpty(channel))
            arguments.Add(TextTable.GetString(1291591070) + channel);
    }

    static void AddLevelArgument(IList<string> arguments, bool useLevel, int? level)
    {
        // With useLevel false the level is ignored entirely. With useLevel true and no level, a
        // fixed switch replaces the formatted one.
        if (useLevel)
        {
            string argument;
            if (level.HasValue)
                argument = string.Format(CultureInfo.InvariantCulture, TextTable.GetString(1291591153), level.GetValueOrDefault());
            else
                argument = TextTable.GetString(1291591054);
            arguments.Add(argument);
        }
    }

    static void AddTrailingArguments(IList<string> arguments)
    {
        arguments.Add(TextTable.GetString(1291591136));
        arguments.Add(TextTable.GetString(1291591122));
    }

    void RunTool(IEnumerable<string> arguments, CancellationToken cancellationToken)
    {
        var output = new StringBuilder();

        // The tool path is looked up per architecture, so SetArchitecture must be called before
        // the install method for it to take effect.
        string toolPath = GetEntry().GetVersionFor(TextTable.GetString(1291591108), GetArchitecture());
        var startInfo = new ProcessStartInfo(toolPath)
        {
            UseShellExecute = false,
            WindowStyle = ProcessWindowStyle.Hidden,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        // CommandLine.Build turns the list into the single Arguments string.
        startInfo.Arguments = CommandLine.Build(arguments);

        // Checked before starting, so an already-cancelled token never launches the tool.
        cancellationToken.ThrowIfCancellationRequested();

        int exitCode;
        try
        {
            using var process = Process.Start(startInfo) ?? throw new InvalidOperationException(TextTable.GetString(1291590965));

            // Output and error events can arrive on different threads, so appends share a lock on
            // the builder. A null Data marks the end of a stream and is skipped.
            DataReceivedEventHandler onDataReceived = (sender, e) =>
            {
                if (e.Data != null)
                {
                    lock (output)
                        output.AppendLine(e.Data);
                }
            };
            process.OutputDataReceived += onDataReceived;
            process.ErrorDataReceived += onDataReceived;
            // Both streams are read asynchronously; reading only one could leave the tool blocked
            // writing to a full pipe on the other.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Cancellation kills the tool, so WaitForExit returns. Disposing the registration
            // afterwards removes the kill callback.
            using (cancellationToken.Register(() => process.Kill()))
            {
                process.WaitForExit();
                exitCode = process.ExitCode;
            }
        }
        catch (Exception e) when (!e.IsControlFlowException())
        {
            throw new InstallException(string.Format(TextTable.GetString(1291590932), toolPath), e);
        }

        // A kill caused by cancellation is reported as cancellation rather than as a non-zero exit
        // code.
        cancellationToken.ThrowIfCancellationRequested();

        if (exitCode != 0)
        {
            // The tool's own output is preferred as the message; the formatted text naming the
            // path and exit code is the fallback.
            throw new InstallException(
                Empty.Nullify(NormalizeOutput(output.ToString())) ??
                string.Format(TextTable.GetString(1291590921), toolPath, exitCode));
        }
    }

    internal static string NormalizeOutput(string text)
    {
        // Trims the text, then applies replacements in an order that matters, since each works on
        // the previous result. Carriage returns left after the first replacement become newlines
        // before the later replacements run.
        return text
            .Trim()
            .Replace(TextTable.GetString(1291591002), TextTable.GetString(1291590977))
            .Replace('\r', '\n')
            .Replace(TextTable.GetString(1291590985), TextTable.GetString(1291590977))
            .Replace(TextTable.GetString(1291590977), TextTable.GetString(1291590832))
            .Replace(TextTable.GetString(1291590823), TextTable.GetString(1291590832));
    }
}
