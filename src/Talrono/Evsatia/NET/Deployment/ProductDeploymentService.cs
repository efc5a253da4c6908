namespace Talrono.Evsatia.NET.Deployment
{
    using Talrono.FX.IO;
    using Talrono.FX.Threading;
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The product deployment service.
    /// </summary>
    public sealed partial class ProductDeploymentService : IProductDeploymentService
    {
        /// <summary>
        /// Private constructor; the only instance is the static Default.
        /// </summary>
        ProductDeploymentService()
        {
            // It is important to determine the deployment path first as the following function calls
            // depend on this value.
            string deploymentPath = DeploymentPath;

            // The root instance always points at the discovered deployment directory.
            m_RootSetupInstance = new DeploymentSetupInstance(deploymentPath);

            // DiscoverPath sets nugetPackagePath as a side effect, so it must already have run
            // through DeploymentPath above.
            if (nugetPackagePath != null)
                m_CurrentSetupInstance = new OverrideSetupInstance(nugetPackagePath, RootSetupInstance);
            else
                m_CurrentSetupInstance = RootSetupInstance;

            // The future instance is built lazily under the same lock as the other cached values.
            m_FutureSetupInstance = new EvaluateOnce<IProductSetupInstance?>(CreateFutureSetupInstance, m_SyncRoot);
        }

        readonly object m_SyncRoot = new object();

        static readonly IProductDeploymentService LazyDefault = new ProductDeploymentService();

        /// <summary>
        /// Gets the tool chain deployment service singleton.
        /// </summary>
        [Export]
        public static IProductDeploymentService Default => LazyDefault;

        /// <summary>
        /// Specifies the deployment kind.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ProductDeploymentKind? m_DeploymentKind;

        /// <summary>
        /// Determines the deployment kind.
        /// </summary>
        public ProductDeploymentKind DeploymentKind
        {
            get
            {
                // Computed once under the lock; the nullable field marks "not yet determined".
                lock (m_SyncRoot)
                    return m_DeploymentKind ?? (ProductDeploymentKind)(m_DeploymentKind = DetermineDeploymentKind());
            }
        }

        ProductDeploymentKind DetermineDeploymentKind()
        {
            // Development is never returned here; only NuGet or Installation.
            if (nugetPackagePath != null && IsNuGetPackagePath(nugetPackagePath, true))
                return ProductDeploymentKind.NuGet;

            return ProductDeploymentKind.Installation;
        }

        /// <summary>
        /// <para>
        /// Specifies the deployment path.
        /// </para>
        /// <para>
        /// The deployment path is a file system path to the product deployment.
        /// </para>
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string? m_DeploymentPath;

        /// <summary>
        /// <para>
        /// Gets the deployment path.
        /// </para>
        /// <para>
        /// The deployment path is a file system path to the product deployment.
        /// </para>
        /// </summary>
        public string DeploymentPath
        {
            get
            {
                lock (m_SyncRoot)
                    return m_DeploymentPath ?? (m_DeploymentPath = DiscoverPath());
            }
        }

        /// <summary>
        /// Uses the code base rather than Location so the path reflects where the assembly was
        /// loaded from, unescaped through Uri.
        /// </summary>
        static string DiscoverPath()
        {
            var productBinaryPath = new Uri(typeof(ProductDeploymentService).Assembly.EscapedCodeBase).LocalPath;

            var binaryDir = Path.GetDirectoryName(productBinaryPath);
            // An empty directory falls back to the application base directory.
            if (string.IsNullOrEmpty(binaryDir))
                binaryDir = AppContext.BaseDirectory;

            // A DLL inside a "ref" folder is treated as living in that folder's parent.
            if (productBinaryPath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(Path.GetFileName(binaryDir), "ref", StringComparison.OrdinalIgnoreCase))
            {
                binaryDir = Path.GetDirectoryName(binaryDir);
            }

#pragma warning disable CA1308 // Normalize strings to uppercase
            // A "content" folder marks a package layout; it is recorded and the deployment path
            // moves up one level.
            if (string.Equals(Path.GetFileName(binaryDir), "content".ToLowerInvariant(), StringComparison.Ordinal))
            {
                nugetPackagePath = binaryDir;
                binaryDir = Path.GetDirectoryName(binaryDir);
            }
#pragma warning restore CA1308 // Normalize strings to uppercase

            // Reached only when no usable directory remains after the adjustments above.
            if (string.IsNullOrEmpty(binaryDir))
                throw new InvalidOperationException("Unable to discover product deployment directory.");

            return binaryDir;
        }

        /// <summary>
        /// <para>
        /// Gets the version of NuGet package.
        /// </para>
        /// <para>
        /// Returns <c>null</c> unless <see cref="DeploymentKind"/> is equal to <see cref="ProductDeploymentKind.NuGet"/>.
        /// </para>
        /// </summary>
        public Version? PackageVersion
        {
            get
            {
                if (DeploymentKind != ProductDeploymentKind.NuGet)
                    return default;

                // The package folder name sits one level above the package content path, e.g.
                // "evsatia.net.tools.2023.4.0".
                var dn = Path.GetFileName(Path.GetDirectoryName(nugetPackagePath))!;

                // After the prefix is stripped, "2023.4.0" parses to version 2023.4.0; an
                // unparsable name gives null.
                const string prefix = "evsatia.net.tools.";
                if (dn.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    dn = dn.Substring(prefix.Length);

                Version.TryParse(dn, out Version? version);
                return version;
            }
        }

        /// <summary>
        /// <para>
        /// Determines whether the specified path is pointing to the Evsatia.NET package.
        /// </para>
        /// <para>
        /// The path must be a valid NuGet package working directory which is pre-created and initialized by
        /// Evsatia.NET NuGet package itself.
        /// </para>
        /// </summary>
        /// <param name="path">The path to determine.</param>
        public bool IsNuGetDeploymentPath(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            return IsNuGetPackagePath(path, false);
        }

        /// <summary>
        /// A path counts only when its last segment is "content", in any case, and a ".version"
        /// file exists in it.
        /// </summary>
        static bool IsNuGetPackagePath(string path, bool exists)
        {
            var isNuGetPath = Path.GetFileName(path).Equals("content", StringComparison.OrdinalIgnoreCase);

            if (isNuGetPath && !File.Exists(Path.Combine(path, ".version")))
                isNuGetPath = false;

            return isNuGetPath;
        }

        /// <summary>
        /// Specifies the nuget package path.
        /// </summary>
        static string? nugetPackagePath;

        /// <summary>
        /// Specifies the deployment ID.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Guid? m_DeploymentId;

        /// <summary>
        /// Gets the product deployment ID.
        /// </summary>
        public Guid DeploymentId
        {
            get
            {
                lock (m_SyncRoot)
                    return m_DeploymentId ?? (Guid)(m_DeploymentId = CreateDeploymentId());
            }
        }

        /// <summary>
        /// Computed once and cached under the lock by DeploymentId.
        /// </summary>
        static Guid CreateDeploymentId()
        {
            return DeploymentIdProvider.Default.GetDeploymentId();
        }

        /// <summary>
        /// Attempts to create a full path of the specified future product setup relative path.
        /// The method returns <c>null</c> upon failure.
        /// </summary>
        /// <param name="relativePath">
        /// The relative path.
        /// </param>
        /// <returns>
        /// A full path of the given product setup relative path, or <c>null</c> if the path cannot be resolved.
        /// </returns>
        public string? TryResolveFuturePath(string relativePath)
        {
            // Null is returned whenever the future path would be absent or no different from the
            // current one.
            var futureInstance = FutureSetupInstance;
            if (futureInstance == null)
                return default;

            // If the future instance is the current one there is nothing separate to resolve.
            if (ReferenceEquals(CurrentSetupInstance, futureInstance))
                return default;

            var futurePath = futureInstance.ResolvePath(relativePath);
            var currentPath = CurrentSetupInstance.ResolvePath(relativePath);
            // An identical resolved path means the future layout adds nothing.
            if (futurePath == null || futurePath.Equals(currentPath, FileSystem.PathComparison))
                return default;

            // The future path is returned only when a file or directory actually exists there.
            if (!FileSystem.EntryExists(futurePath))
                return default;

            return futurePath;
        }

        /// <summary>
        /// Gets the current product setup instance.
        /// </summary>
        public IProductSetupInstance CurrentSetupInstance => m_CurrentSetupInstance;

        /// <summary>
        /// Specifies the current product setup instance.
        /// </summary>
        readonly IProductSetupInstance m_CurrentSetupInstance;

        /// <summary>
        /// Gets the root product setup instance.
        /// </summary>
        public IProductSetupInstance RootSetupInstance => m_RootSetupInstance;

        /// <summary>
        /// Specifies the root product setup instance.
        /// </summary>
        readonly IProductSetupInstance m_RootSetupInstance;

        /// <summary>
        /// Gets the "future" product setup instance.
        /// </summary>
        /// <remarks>
        /// The property value is <c>null</c> when the future features are not enabled.
        /// </remarks>
        public IProductSetupInstance? FutureSetupInstance => m_FutureSetupInstance.Value;

        /// <summary>
        /// Specifies the "future" product setup instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        EvaluateOnce<IProductSetupInstance?> m_FutureSetupInstance;

        /// <summary>
        /// Creates the new "future" product setup instance.
        /// May return <c>null</c> when the setup instance is not available.
        /// </summary>
        OverrideSetupInstance? CreateFutureSetupInstance()
        {
            // Read first so DiscoverPath has run and nugetPackagePath is set before it is checked.
            var deploymentPath = DeploymentPath;

            // Package deployments never get a future instance.
            if (nugetPackagePath != null)
                return default;

            if (!ProductFutureService.Default.IsEnabled)
                return default;

            if (!IsFutureEnvironmentSupported())
                return default;

#pragma warning disable CA1308 // Normalize strings to uppercase
            var futurePath = Path.Combine(deploymentPath, "content");
#pragma warning restore CA1308 // Normalize strings to uppercase

            // An empty "content" directory is treated the same as a missing one.
            if (Directory.Exists(futurePath) && Directory.EnumerateFileSystemEntries(futurePath).Any())
                return new(futurePath, RootSetupInstance);

            return default;
        }

        /// <summary>
        /// Only x64 operating systems are considered.
        /// </summary>
        static bool IsFutureEnvironmentSupported()
        {
            if (RuntimeInformation.OSArchitecture != Architecture.X64)
                return false;

            // The predicate delegate is created once and cached in a static field.
            return
                InstallationLocator.EnumerateSdks(ProviderKind.OperatingSystem).Any(
                    FutureLayoutPredicateCache.filterPredicate ??
                    (FutureLayoutPredicateCache.filterPredicate = FutureLayoutPredicateCache.instance.IsX64Sdk));
        }

        [Serializable]
        sealed partial class FutureLayoutPredicateCache
        {
            public static Func<IViewProvisionIntent, bool>? filterPredicate;

            public static readonly FutureLayoutPredicateCache instance = new FutureLayoutPredicateCache();
        }
    }
}
