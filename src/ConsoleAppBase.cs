/*
 * Base for a console application whose Run method resets the exit code, calls the start hooks,
 * runs the subclass's RunCore, maps a ProgramExitException to its exit code and any other
 * exception to HandleFailure plus exit code 1, and always ends with OnFinished. Input, output and
 * error fall back lazily to the process console streams and can be replaced. Each replacement
 * clears a cached redirection flag, which is then recomputed by comparing the stream, after
 * unwrapping MoreTextWriter layers, with the console's own. These flags drive colour, output
 * suppression and the Windows UTF-8 switch in Startup.
 */
using Talrono.FX;
using Talrono.FX.AppModel;
using Talrono.FX.ComponentModel;
using Talrono.FX.Console;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

#nullable enable

abstract class ConsoleAppBase : DisposableBase, IConsoleApp
{
	/// <summary>
	/// Set after the first Startup call even when the encoding was left alone, so later calls
	/// return at once.
	/// </summary>
	bool m_IsUnicodeTextEncodingEnabled;

	IReadOnlyList<string>? m_Arguments;

	int m_ExitCode;

	IAppInformation? m_AppInformation;

	string? m_ProgramName;

	TextReader? m_Input;

	TextWriter? m_Output;

	TextWriter? m_Error;

	/// <summary>
	/// A null cache means the flag is recomputed on its next read.
	/// </summary>
	bool? m_IsInputRedirected;

	bool? m_IsOutputRedirected;

	bool? m_IsErrorRedirected;

	TextWriter? m_MirrorOutput;

	protected abstract void RunCore();

	protected abstract void HandleFailure(Exception exception);

	/// <summary>
	/// Colour is allowed only when neither stdout nor stderr is redirected.
	/// </summary>
	public bool IsColorAllowed => !IsOutputRedirected && !IsErrorRedirected;

	public bool IsColorEnabled => !IsColorInhibited && IsColorAllowed;

	public bool IsColorInhibited => ConsoleTraits.IsColorInhibited;

	/// <summary>
	/// A writer that is neither output nor error is never suppressed. Example: with stdout piped
	/// and stderr on the terminal, both the output and the error case give false.
	/// </summary>
	public bool ShouldSuppressOutput(TextWriter output) =>
		ClassifyOutput(output) switch
		{
			StreamKind.Output => !IsOutputRedirected,
			StreamKind.Error => !IsErrorRedirected && !IsOutputRedirected,
			_ => false,
		};

	public bool ShouldSuppressError(TextWriter output) =>
		!IsColorInhibited && ShouldSuppressOutput(output);

	protected void Startup()
	{
		if (m_IsUnicodeTextEncodingEnabled)
			return;

		// The console encoding is changed only when both output streams reach the terminal.
		if (!IsOutputRedirected &&
			!IsErrorRedirected)
		{
			EnableUnicodeTextEncodingCore();
		}

		m_IsUnicodeTextEncodingEnabled = true;
	}

	static void EnableUnicodeTextEncodingCore()
	{
		if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			return;

		if (Environment.OSVersion.Version.Major < 10)
			return;

		if (EncodingChecks.IsUnicodeEncoding(Console.OutputEncoding))
			return;

		// Errors are ignored unless IsControlFlowException matches them, in which case they
		// propagate.
		try
		{
			if (IsConsoleFontTrueType())
				Console.OutputEncoding = Encoding.UTF8;
		}
		catch (Exception ex) when (!ex.IsControlFlowException())
		{
		}
	}

	static bool IsConsoleFontTrueType()
	{
		// -11 is the Win32 standard output handle.
		var handle = ConsoleNative.GetStdHandle(-11);
		if (handle == ConsoleNative.InvalidHandleValue)
			return false;

		var info = default(ConsoleNative.ConsoleModeInfo);
		// The size field is filled in before the native call, which reads it.
		info.cbSize = Marshal.SizeOf(info);

		if (!ConsoleNative.GetCurrentConsoleFontEx(handle, false, ref info))
			return false;

		// The 4 bit in FontFamily marks a TrueType font.
		return (info.FontFamily & 4) != 0;
	}

	public IReadOnlyList<string> Arguments => m_Arguments ??= Array.Empty<string>();

	public void SetArguments(IReadOnlyList<string> value) =>
		m_Arguments = value ?? throw new ArgumentNullException(nameof(value));

	/// <summary>
	/// The start hooks run outside the try, so an exception there skips RunCore and OnFinished.
	/// </summary>
	public void Run()
	{
		OnStarting();
		OnStarted();

		try
		{
			RunCore();
		}
		catch (ProgramExitException ex)
		{
			SetExitCode(ex.ExitCode);
		}
		catch (Exception ex)
		{
			OnFailed(ex);
		}
		finally
		{
			OnFinished();
		}
	}

	/// <summary>
	/// Overrides that skip the base call keep whatever exit code was set before.
	/// </summary>
	protected virtual void OnStarting() => SetExitCode(0);

	protected virtual void OnStarted()
	{
	}

	protected virtual void OnFinished()
	{
	}

	/// <summary>
	/// HandleFailure runs before the exit code is set to 1.
	/// </summary>
	protected virtual void OnFailed(Exception exception)
	{
		HandleFailure(exception);
		SetExitCode(1);
	}

	public int ExitCode => m_ExitCode;

	public void SetExitCode(int exitCode) => m_ExitCode = exitCode;

	/// <summary>
	/// Passing null to SetAppInformation makes the next read create a new value.
	/// </summary>
	public IAppInformation AppInformation => m_AppInformation ??= CreateAppInformation();

	protected void SetAppInformation([AllowNull] IAppInformation appInformation) => m_AppInformation = appInformation;

	protected virtual IAppInformation CreateAppInformation() =>
		Talrono.FX.AppModel.AppInformation.For(GetType());

	public string ProgramName => m_ProgramName ??= CreateProgramName();

	protected void SetProgramName([AllowNull] string programName) => m_ProgramName = programName;

	/// <summary>
	/// For example, an executable path ending in tool.exe gives "tool".
	/// </summary>
	protected virtual string CreateProgramName() =>
		Path.GetFileNameWithoutExtension(AppInformation.ExecutablePath);

	public TextReader Input => m_Input ??= Console.In;

	/// <summary>
	/// The cached flag is cleared only when the reader actually changes; null makes Input fall back
	/// to Console.In.
	/// </summary>
	public void SetInput([AllowNull] TextReader input)
	{
		if (!ReferenceEquals(m_Input, input))
		{
			m_Input = input;
			ResetIsInputRedirected();
		}
	}

	public TextWriter Output => m_Output ??= Console.Out;

	public void SetOutput([AllowNull] TextWriter output)
	{
		if (!ReferenceEquals(m_Output, output))
		{
			m_Output = output;
			ResetIsOutputRedirected();
		}
	}

	public TextWriter Error => m_Error ??= Console.Error;

	public void SetError([AllowNull] TextWriter error)
	{
		if (!ReferenceEquals(m_Error, error))
		{
			m_Error = error;
			ResetIsErrorRedirected();
		}
	}

	public StreamKind ClassifyInput(TextReader consoleReader)
	{
		if (consoleReader is null)
			throw new ArgumentNullException(nameof(consoleReader));

		if (ReferenceEquals(consoleReader, Input))
			return StreamKind.Input;

		return StreamKind.None;
	}

	/// <summary>
	/// Both sides are unwrapped, so a wrapped writer matches the stream beneath it; output is
	/// checked first, so a writer shared by both counts as Output.
	/// </summary>
	public StreamKind ClassifyOutput(TextWriter consoleWriter)
	{
		if (consoleWriter is null)
			throw new ArgumentNullException(nameof(consoleWriter));

		consoleWriter = UnwrapConsoleWriter(consoleWriter);

		if (ReferenceEquals(consoleWriter, UnwrapConsoleWriter(Output)))
			return StreamKind.Output;

		if (ReferenceEquals(consoleWriter, UnwrapConsoleWriter(Error)))
			return StreamKind.Error;

		return StreamKind.None;
	}

	void ResetIsInputRedirected()
	{
		m_IsInputRedirected = null;
	}

	public bool IsInputRedirected => m_IsInputRedirected ??= InitializeIsInputRedirected();

	bool InitializeIsInputRedirected()
	{
		// Any reader other than Console.In counts as redirected.
		return m_Input is null || ReferenceEquals(m_Input, Console.In) ? Console.IsInputRedirected : true;
	}

	void ResetIsOutputRedirected()
	{
		m_IsOutputRedirected = null;
	}

	public bool IsOutputRedirected => m_IsOutputRedirected ??= InitializeIsOutputRedirected();

	bool InitializeIsOutputRedirected()
	{
		return m_Output is null || ReferenceEquals(UnwrapConsoleWriter(m_Output), Console.Out) ? Console.IsOutputRedirected : true;
	}

	void ResetIsErrorRedirected()
	{
		m_IsErrorRedirected = null;
	}

	public bool IsErrorRedirected => m_IsErrorRedirected ??= InitializeIsErrorRedirected();

	bool InitializeIsErrorRedirected()
	{
		return m_Error is null || ReferenceEquals(UnwrapConsoleWriter(m_Error), Console.Error) ? Console.IsErrorRedirected : true;
	}

	/// <summary>
	/// Recurses through nested wrappers down to the innermost writer.
	/// </summary>
	static TextWriter UnwrapConsoleWriter(TextWriter writer)
	{
		return writer is MoreTextWriter writer2 ?
			UnwrapConsoleWriter(writer2.BaseTextWriter) :
			writer;
	}

	public TextWriter MirrorOutput => m_MirrorOutput ??= CreateMirrorOutput();

	public void SetMirrorOutput([AllowNull] TextWriter output) => m_MirrorOutput = output;

	protected virtual TextWriter CreateMirrorOutput() => Output;

	/// <summary>
	/// True after MirrorOutput has been read once, because that read fills the field.
	/// </summary>
	protected bool HasMirrorOutput() => m_MirrorOutput != null;

	public bool IsRedirected(TextReader consoleReader) =>
		ClassifyInput(consoleReader) == StreamKind.Input && IsInputRedirected;

	public bool IsRedirected(TextWriter consoleWriter) =>
		ClassifyOutput(consoleWriter) switch
		{
			StreamKind.Output => IsOutputRedirected,
			StreamKind.Error => IsErrorRedirected,
			_ => false,
		};
}

/// <summary>
/// Records a control type together with its creation time in UTC.
/// </summary>
sealed class AppEventBase2 : AppEventBase
{
	readonly int m_CtrlType;
	readonly DateTime m_Timestamp;

	public AppEventBase2(int ctrlType)
	{
		m_CtrlType = ctrlType;
		m_Timestamp = DateTime.UtcNow;
	}

	public int CtrlType => m_CtrlType;

	public DateTime Timestamp => m_Timestamp;
}
