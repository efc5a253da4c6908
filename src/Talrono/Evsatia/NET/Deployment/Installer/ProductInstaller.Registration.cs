/*
 * Lists the file paths that belong to an installation and creates install options for each
 * processor architecture the detected platform supports. EnumerateFiles joins fixed names onto the
 * installation path and adds the settings file and installer paths. EnumerateInstallOptions picks
 * candidate architectures, keeps those the runtime assets support, and yields one configured
 * options object for each. Both methods share GetSettingsFilePath. Both are lazy iterators, so
 * nothing runs until the caller enumerates them.
 */
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Talrono.Evsatia.NET.Deployment.Checks.Runtime;

namespace Talrono.Evsatia.NET.Deployment.Installer;

/// <summary>
/// Represents a product installer.
/// </summary>
public sealed partial class ProductInstaller
{
    IEnumerable<string> EnumerateFiles()
    {
        // Runs on the first MoveNext, not when the method is called, and is read once for every
        // path that follows.
        string installationPath = GetInstallationPath();

        // The entries for the assemblies holding ArrayPool<> and Unsafe are yielded only when
        // those assemblies were not loaded from the global assembly cache.
        if (!typeof(ArrayPool<>).Assembly.GlobalAssemblyCache)
            yield return Path.Combine(installationPath, TextTable.jt(1291584546));
        if (!typeof(Unsafe).Assembly.GlobalAssemblyCache)
            yield return Path.Combine(installationPath, TextTable.jt(1291584631));

        yield return Path.Combine(installationPath, TextTable.jt(1291585460));
        yield return Path.Combine(installationPath, TextTable.jt(1291585419));
        yield return Path.Combine(installationPath, TextTable.jt(1291585474));
        yield return Path.Combine(installationPath, TextTable.jt(1291585312));
        yield return Path.Combine(installationPath, TextTable.jt(1291585404));
        yield return Path.Combine(installationPath, TextTable.jt(1291585347));
        yield return Path.Combine(installationPath, TextTable.jt(1291585197));
        yield return Path.Combine(installationPath, TextTable.jt(1291585271));
        yield return Path.Combine(installationPath, TextTable.jt(1291585232));
        yield return Path.Combine(installationPath, TextTable.jt(1291585047));
        yield return Path.Combine(installationPath, TextTable.jt(1291585128));
        yield return Path.Combine(installationPath, TextTable.jt(1291585961));
        yield return Path.Combine(installationPath, TextTable.jt(1291586022));
        yield return Path.Combine(installationPath, TextTable.jt(1291585984));
        yield return Path.Combine(installationPath, TextTable.jt(1291585797));
        yield return Path.Combine(installationPath, TextTable.jt(1291585881));
        yield return Path.Combine(installationPath, TextTable.jt(1291585679));
        yield return Path.Combine(installationPath, TextTable.jt(1291585728));
        yield return Path.Combine(installationPath, TextTable.jt(1291585544));
        yield return Path.Combine(installationPath, TextTable.jt(1291585602));
        yield return Path.Combine(installationPath, TextTable.jt(1291586439));
        yield return Path.Combine(installationPath, TextTable.jt(1291586497));
        yield return Path.Combine(installationPath, TextTable.jt(1291586311));
        yield return Path.Combine(installationPath, TextTable.jt(1291586394));
        yield return Path.Combine(installationPath, TextTable.jt(1291586195));
        // The two-argument joins place a file inside a subdirectory of the installation path.
        yield return Path.Combine(installationPath, TextTable.jt(1291586283), TextTable.jt(1291586241));
        yield return Path.Combine(installationPath, TextTable.jt(1291586071));
        yield return Path.Combine(installationPath, TextTable.jt(1291586137), TextTable.jt(1291586120));
        // The settings file and installer paths come from their own helpers, so they need not lie
        // under installationPath.
        yield return GetSettingsFilePath();
        yield return GetInstallerPath();
        yield return Path.Combine(installationPath, TextTable.jt(1291586137), TextTable.jt(1291586985));
    }

    IEnumerable<IInstallOptions> EnumerateInstallOptions(bool nativeOnly)
    {
        RuntimeTarget? platform = PlatformDetector.GetPlatform();
        // With no detected platform the sequence is empty.
        if (platform == null)
            yield break;

        // The result of GetProcessArchitecture is used as the native architecture.
        Architecture nativeArchitecture = GetProcessArchitecture();

        IEnumerable<Architecture> architectures;
        if (nativeOnly)
        {
            architectures = new SingleItemList<Architecture>(nativeArchitecture);
        }
        else
        {
            // Starts from the current process architecture and the native one. For an X64 process
            // on an Arm64 machine, this gives {X64, Arm64}, then X64 is appended, and Distinct
            // leaves {X64, Arm64}.
            architectures = new ReadOnlyArrayWrapper<Architecture>(
                new[] { RuntimeInformation.ProcessArchitecture, nativeArchitecture });
            if (nativeArchitecture == Architecture.Arm64)
                architectures = architectures.Append(Architecture.X64);
            architectures = architectures.Distinct();
        }

        var runtime = platform.AssetInformation;
        string settingsFilePath = GetSettingsFilePath();

        // Intersect keeps the candidate order, drops duplicates, and drops architectures missing
        // from SupportedArchitectures.
        foreach (Architecture architecture in architectures.Intersect(runtime.SupportedArchitectures))
        {
            // A new options object is created for each architecture, so the objects yielded share
            // no settings.
            IInstallOptions options = RuntimeSources.Create(runtime);
            options.SetArchitecture(architecture);
            options.SetSettingsFilePath(settingsFilePath);
            yield return options;
        }
    }
}
