/*
 * Writes an environment report to the TextWriter given to SetOutput: product version, process and
 * OS bitness, runtime version, OS version, service pack if any, and the current and UI cultures.
 * SetOutput has to be called first, because the field starts as null.
 */
using Talrono.Evsatia.NET;
using Talrono.Evsatia.NET.Deployment;
using System;
using System.Globalization;
using System.IO;

sealed class DiagnosticReporter
{
    TextWriter output = null!;

    public TextWriter GetOutput()
    {
        return output;
    }

    public void SetOutput(TextWriter value)
    {
        output = value;
    }

    public void WriteReport()
    {
        GetOutput().WriteLine(StringTable4.GetString(-662163074), ProductInformationService.Default.InformationalVersion);

        // Before each bitness check the shared text is reset to the default label. It is swapped
        // for the other label only when the check is true, so the OS line never reuses the process
        // result.
        string text = StringTable4.GetString(-662163181);
        if (Environment.Is64BitProcess)
            text = StringTable4.GetString(-662163154);
        GetOutput().WriteLine(StringTable4.GetString(-662163143), text);

        GetOutput().WriteLine(StringTable4.GetString(-662162986), Environment.Version);

        text = StringTable4.GetString(-662163181);
        if (Environment.Is64BitOperatingSystem)
            text = StringTable4.GetString(-662163154);
        GetOutput().WriteLine(StringTable4.GetString(-662163063), Environment.OSVersion.VersionString);
        GetOutput().WriteLine(StringTable4.GetString(-662163053), text);

        text = Environment.OSVersion.ServicePack;
        if (!string.IsNullOrEmpty(text))
            GetOutput().WriteLine(StringTable4.GetString(-662163035), text);

        GetOutput().WriteLine(StringTable4.GetString(-662162878), Program.GetCulture().Name);
        GetOutput().WriteLine(StringTable4.GetString(-662162864), CultureInfo.CurrentUICulture.Name);
        GetOutput().WriteLine(StringTable4.GetString(-662162821));
    }
}
