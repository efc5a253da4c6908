/*
 * Runs an external program with no window and redirected streams, collecting stderr and stdout
 * lines into one buffer. It returns that text when the exit code is zero. A nonzero exit code
 * becomes an exception whose message names the program and carries the captured output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using Talrono.Evsatia.NET.Deployment.Resources;

internal static class ExternalCommand
{
    public static string ExecuteCommand(string fileName, string arguments)
    {
        var output = new StringBuilder();
        int exitCode;

        using (var process = new Process())
        {
            var psi = process.StartInfo;
            psi.FileName = fileName;
            psi.Arguments = arguments;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardError = true;
            psi.StandardErrorEncoding = Encoding.Default;
            psi.RedirectStandardOutput = true;
            psi.StandardOutputEncoding = Encoding.Default;

            // The handlers run on thread-pool threads and share one StringBuilder, guarded by a lock.
            process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (output)
                        output.AppendLine(e.Data);
            };
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (output)
                        output.AppendLine(e.Data);
            };

            try
            {
                process.Start();
            }
            catch (Exception e)
            {
                // Start failures are wrapped with the program name so callers see which command
                // failed.
                throw new Exception(string.Format(Resources.ExternalCommand_StartFailure_Fmt, fileName), e);
            }

            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            // The parameterless WaitForExit also waits for the asynchronous stream handlers to
            // drain, so the buffer is complete before it is read.
            process.WaitForExit();

            exitCode = process.ExitCode;
        }

        if (exitCode != 0)
        {
            string message = output.ToString();
            // The prefix is removed case-insensitively and only once, at the start of the whole
            // output. Example: program x.exe with output "bad input.\r\n" gives "x.exe" +
            // separator + "bad input" + suffix after the trim below.
            message = RemovePrefix(message, Resources.ExternalCommand_ErrorPrefix);
            string details = message;

            message = Path.GetFileName(fileName);
            if (details.Length > 0)
                message = message + Resources.ExternalCommand_DetailsSeparator + details;

            message = message.TrimEnd('.', ' ', '\r', '\n') + Resources.ExternalCommand_MessageSuffix;
            throw new Exception(message);
        }

        return output.ToString();
    }

    static string RemovePrefix(string s, string prefix)
    {
        if (s.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
            s = s.Substring(prefix.Length);
        return s;
    }
}
