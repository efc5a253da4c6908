/*
 * Opens a URL by reading the open command registered for its scheme and starting that program,
 * falling back to passing the URL straight to Process.Start. LaunchUrl takes the scheme before the
 * first colon, asks GetBrowserCommand for its command line, splits that into an executable path
 * and arguments, and puts the URL in place of the %1 placeholder. GetBrowserCommand swaps the
 * scheme for the current user's UserChoice ProgId when IsUserChoiceSupported allows, then reads
 * the default value of that class's shell\open\command key. Each method catches exceptions and
 * writes them to Trace as warnings instead of throwing.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

internal sealed partial class ShellLauncher
{
    /// <summary>
    /// First tries to launch the default web browser to visit the URL and then falls back to 
    /// launching the URL directly.
    /// </summary>
    /// <param name="url">A URL to visit using a web browser.</param>
    static private void LaunchUrl(string url)
    {
        try
        {
            int colon = url.IndexOf(':');
            string protocol = null;
            if (colon != -1)
                protocol = url.Substring(0, colon);

            bool launched = false;
            if (protocol != null)
            {
                string browserCommand = GetBrowserCommand(protocol);
                if (!string.IsNullOrWhiteSpace(browserCommand))
                {
                    int i;
                    // For "C:\b\browser.exe" -url "%1" (with the path in quotes), i lands on the
                    // closing quote and moves past it, giving the path C:\b\browser.exe and the
                    // arguments -url "%1".
                    if (browserCommand[0] == '"')
                        i = browserCommand.IndexOf('"', 1);
                    else
                        i = browserCommand.IndexOf(' ');

                    if (i == -1)
                        i = browserCommand.Length;
                    else
                        i++;

                    string browserArgs = browserCommand.Substring(i).Trim();
                    string browserPath = browserCommand.Substring(0, i);
                    browserPath = browserPath.Trim('"');

                    string originalArgs = browserArgs;
                    // Quotes in the URL become %22 so they cannot close a quoted argument early.
                    browserArgs = browserArgs.Replace("%1", url.Replace("\"", "%22"));

                    // The arguments change only if the command held %1, so a command without the
                    // placeholder, or a missing executable, falls through to the direct launch.
                    if (browserArgs != originalArgs && File.Exists(browserPath))
                    {
                        LaunchBrowser(browserPath, browserArgs);
                        launched = true;
                    }
                }
            }

            if (!launched)
                LaunchDirectly(url);
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ex.Message);
        }
    }

    static private string GetBrowserCommand(string protocol)
    {
        string browserCommand = null;
        try
        {
            if (IsUserChoiceSupported())
            {
                var view = RegistryView.Default;
                if (Environment.Is64BitOperatingSystem)
                    view = RegistryView.Registry64;

                RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, view);
                using (RegistryKey key = hklm.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\" + protocol + @"\UserChoice", false))
                {
                    if (key != null)
                    {
                        // A non-empty ProgId replaces the scheme as the ClassesRoot key to look
                        // up.
                        var progId = (string)key.GetValue("ProgId", null);
                        if (!string.IsNullOrWhiteSpace(progId))
                            protocol = progId;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(browserCommand))
            {
                // Find the OpenCommand key in the classesRoot
                string commandKeyPath = protocol + @"\shell\open\command";
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(commandKeyPath, false))
                {
                    if (key != null)
                        browserCommand = (string)key.GetValue(null, null);
                }
            }

            // A blank registry value is returned as null.
            if (string.IsNullOrWhiteSpace(browserCommand))
                browserCommand = null;
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ex.Message);
        }

        return browserCommand;
    }

    static private void LaunchDirectly(string url)
    {
        try
        {
            Process.Start(url);
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ex.Message);
        }
    }

    static private void LaunchBrowser(string fileName, string arguments)
    {
        try
        {
            Process.Start(fileName, arguments);
        }
        catch (Exception ex)
        {
            Trace.TraceWarning(ex.Message);
        }
    }
}
