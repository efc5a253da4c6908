#nullable enable

using System;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;

using Talrono.Evsatia.NET.Deployment;
using Talrono.FX.Linq;

[Export]
[PartCreationPolicy(CreationPolicy.NonShared)]
sealed partial class DeploymentInstaller
    : ModuleBase
{
    [Import]
    public required IQueryable Environment { get; init; }

    [Import]
    public required Lazy<ILicenseWriter> BuildRunner { get; init; }

    /// <summary>
    /// Returns false when no target reference is found; otherwise validates the version, checks
    /// prerequisites and then patches profiles and the resolver, throwing on an unsupported
    /// version.
    /// </summary>
    public override bool IsRequired()
    {
        var version = FindTargetVersion();
        if (version == null)
            return false;

        CheckVersionSupported(version);

        BuildRunner.Value.SaveAs("The build tasks are stale. Deploying a new set of build tasks...");

        // Both readiness checks run before any profile or resolver change, so a failure leaves
        // those untouched.
        PackageManager.Value.IsValid();
        Toolchain.Value.IsReady();
        
        // Must run before PatchBuildProfiles so the optional flag matches the custom path that the
        // patch step reads.
        UpdateOptionalFlag();

        this.PatchBuildProfiles(version);
        this.ConfigureResolver(version);

        return true;
    }

    [Import]
    public required Lazy<IRecord2> ProjectAnalyzer { get; init; }
    [Import]
    public required Lazy<IFlagAccessor> RuntimeResolver { get; init; }
    [Import]
    public required Lazy<IStatusFlags> PackageManager { get; init; }
    [Import]
    public required Lazy<IReadyCheck> Toolchain { get; init; }
    [Import]
    public required Lazy<ISettingsSource> LicenseChecker { get; init; }
    [Import]
    public required Lazy<IProductInformationService> ProductInformation { get; init; }

    void CheckVersionSupported(Version a)
    {
        var major = a.Major;
        var minor = a.Minor;

        // Only these major/minor pairs pass, e.g. 2.2, 3.1 and 8.0 pass while 2.3, 4.0 and 8.1 are
        // rejected.
        bool supported =
            major switch
            {
                2 => minor <= 2,
                1 or 3 => minor <= 1,
                >= 5 and <= 10 => minor == 0,
                _ => false,
            };

        var productVersionText = VersionText.Format("v", a);

        if (!supported)
        {
            var info = ProductInformation.Value;
            throw new NotSupportedException($"Version {productVersionText} of {info.TidyVersion} is not supported by {info.Name}.");
        }

        bool isFrameworkAutoDetectionSupported = a >= FrameworkVersions.GetRelease3_0();
        // Below 3.0 the prerequisite check runs only when the analyzer tag is null; from 3.0 on it
        // always runs.
        if (isFrameworkAutoDetectionSupported || ProjectAnalyzer.Value.Tag is null)
        {
            if (!RuntimeResolver.Value.GetFlag())
            {
                // From 3.0 a missing prerequisite is obtained on demand; below 3.0 the only way
                // out is an error.
                if (isFrameworkAutoDetectionSupported)
                {
                    var prereq = "Talrono.Evsatia.NET.Prerequisites.Framework";
                    if (!LicenseChecker.Value.TryObtain(prereq))
                        throw new Exception(string.Format("Failed to obtain prerequisites on {0}.", productVersionText));
                }
                else
                {
                    throw new Exception(string.Format("The build tasks on are outdated on {0}. To fix the problem, reinstall a proper SDK.", productVersionText));
                }
            }
        }
    }

    [Import]
    public required IStringCollector Logger { get; init; }

    void PatchBuildProfiles(Version a)
    {
        Logger.AddMessage("Patching the build profiles...");

        // The extra log message is shown for 3.0 and later, or when no custom path is set.
        if (a >= FrameworkVersions.GetRelease3_0() || UserSettings.GetOptions().GetCustomPath() is null)
        {
            Logger.AddMessage("Installing C# obfuscation actions...");
        }

        Logger.AddElement("Obfuscation_MSBuild");
        Logger.AddElement("Obfuscation_PostProcessing");
    }

    [Import]
    public required IDependencyHost UserSettings { get; init; }

    void UpdateOptionalFlag()
    {
        bool hasCustomPath = UserSettings.GetOptions().GetCustomPath() != null;
        UserSettings.SetOptionalFlag(hasCustomPath);
    }

    /// <summary>
    /// Takes the first reference that matches; null when there is none.
    /// </summary>
    Version? FindTargetVersion() =>
        Environment.GetReferences().FirstOrDefault(IsTargetReference)?.GetVersion();

    [Import]
    public required Lazy<IAssemblyResolver> ProjectSetup { get; init; }
    [Import]
    public required Lazy<IProductDeploymentService> DeploymentService { get; init; }

    void ConfigureResolver(Version a)
    {
        // Versions at or above 10.0 keep this target; lower versions pick the highest release
        // threshold they reach.
        AssemblyIdentity5 feed = GetTargetForNet10();
        if (a < FrameworkVersions.GetRelease10_0())
        {
            if (a >= FrameworkVersions.GetRelease9_0())
            {
                feed = GetTargetForNet9();
            }
            else if (a >= FrameworkVersions.GetRelease8_0())
            {
                feed = GetTargetForNet8();
            }
            else if (a >= FrameworkVersions.GetRelease7_0())
            {
                feed = GetTargetForNet7();
            }
            else if (a >= FrameworkVersions.GetRelease6_0())
            {
                feed = GetTargetForNet6();
            }
            else if (a >= FrameworkVersions.GetRelease5_0())
            {
                feed = GetTargetForNet5();
            }
            else if (a >= FrameworkVersions.GetRelease3_1())
            {
                feed = GetTargetForNetCore3_1();
            }
            else if (a >= FrameworkVersions.GetRelease2_1())
            {
                feed = GetTargetForNetCore2_1();
            }
            else if (a >= FrameworkVersions.GetRelease2_0())
            {
                feed = GetTargetForNetCore2_0();
            }
            else
            {
                // Versions below 2.0 get no resolver configuration at all.
                return;
            }
        }

        // Negating the priority makes MaxBy pick the lowest priority value among matching feeds;
        // with no match the computed target is used.
        AssemblyInfo registryFeed =
            UserSettings.Registry.GetFeeds()
            .Where(f => f == feed)
            .MaxBy(f => -f.Metadata.Priority)
            ?? feed;

        var h = ProjectSetup.Value;

        // Version 2.0 and later take the resolver path with search paths, imports and sealing;
        // older versions only get one redirect.
        bool isModernApi = a >= FrameworkVersions.GetRelease2_0();
        if (isModernApi)
        {
            // Marked resolved before SetCurrent; if it reads false afterwards, a product search
            // path is added as a fallback.
            h.SetIsResolved(true);
        }

        h.SetCurrent(registryFeed);

        if (isModernApi)
        {
            if (!h.GetIsResolved())
            {
                var productMSBuildPath = DeploymentService.Value.CurrentSetupInstance.ResolvePath(
                    Path.Combine("MSBuild", "Feed", "The build tasks are stale. Deploying a new set of build tasks...", "Product"));
                h.AddSearchPath(productMSBuildPath);
            }

            h.SetVersion(new AssemblyIdentity5("2"));

            foreach (var prereq in
                new[]
                {
		    "Prerequisites",
		    "Prerequisites.Net48",
		    "Prerequisites.Net6",
		    "Prerequisites.NetCore31",
		    "Prerequisites.NetCore3",
		    "Prerequisites.NetCore22"
                })
            {
                h.AddImport(prereq + ".msbuild");
            }

            // Sealing comes after the prerequisite imports and before the redirects.
            h.SetIsSealed(true);

            h.AddRedirect(new AssemblyIdentity5("FeedGuid"), new AssemblyIdentity5("DefaultFeed"));

            h.AddRedirect(new AssemblyIdentity5("0"), new AssemblyIdentity5("Product"));
        }
        else
        {
            h.AddRedirect(registryFeed, new AssemblyIdentity5("1"));
        }

        // Framework moniker imports and the timestamp redirect apply only from 3.0 on.
        if (a >= FrameworkVersions.GetRelease3_0())
        {
            foreach (var id in
                new[]
                {
		    "Net",
		    "Net2",
		    "Net4",
		    "Net452",
		    "Net46",
		    "Net48",
		    "Net5",
		    "Net6",
		    "Net8",
		    "Net9",
		    "Net10.0",
		    "Net5.0",
		    "Net5-windows",
		    "Net6.0",
		    "Net6.0-windows",
		    "Net7.0"
                })
            {
                h.AddImport(id + ".AssemblyReferenceFrameworkMonikers");
            }

            foreach (string id in
                new[]
                {
		    "All",
		    "Net.Console",
		    "Net.Forms",
		    "Net.Presentation",
		    "NetCore.Console",
		    "NetCore.Forms",
		    "NetCore.Presentation"
                })
            {
                h.AddImport(id + ".ApplicationFrameworkMonikers");
            }

            foreach (string id in
                new[]
                {
		    "All"
                })
            {
                h.AddImport(id + ".ProjectTreeFrameworkMonikers");
            }

            h.AddRedirect(new AssemblyIdentity5("OutputTimeStampAwareness"), new AssemblyIdentity5("false"));
        }
    }
}
