namespace Talrono.Evsatia.NET.Deployment
{
    using Talrono.FX;
    using Talrono.FX.AppModel;
    using Talrono.FX.Text;
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;

    /// <summary>
    /// The product information service.
    /// </summary>
    public sealed class ProductInformationService : IProductInformationService
    {
        ProductInformationService()
        {
        }

        readonly object m_SyncRoot = new object();

        static readonly IProductInformationService LazyDefault = new ProductInformationService();
        /// <summary>
        /// Product metadata is read from the attributes of this service's assembly.
        /// </summary>
        static readonly IAppInformation s_AppInformation = AppInformation.For(typeof(ProductInformationService));

        /// <summary>
        /// Gets the product information service singleton.
        /// </summary>
        [Export]
        public static IProductInformationService Default => LazyDefault;

        /// <summary>
        /// Gets the product name.
        /// </summary>
        public string Name => "Evsatia.NET";

        /// <summary>
        /// Gets the copyright information.
        /// </summary>
        public string Copyright => s_AppInformation.Copyright ?? Resources.Resources.DefaultCopyright;

        /// <summary>
        /// Gets the product version information.
        /// </summary>
        public Version Version => s_AppInformation.ProductVersion;

        /// <summary>
        /// Specifies the significant version information.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Version? m_SignificantVersion;

        /// <summary>
        /// Gets the significant version information.
        /// </summary>
        /// <remarks>
        /// Significant version information includes a major version followed by a minor version.
        /// </remarks>
        public Version SignificantVersion => m_SignificantVersion ?? (m_SignificantVersion = GetSignificantVersion(Version));

        /// <summary>
        /// Keeps major and minor only, e.g. 2023.4.512.0 becomes 2023.4.
        /// </summary>
        static Version GetSignificantVersion(Version version)
        {
            return new Version(version.Major, version.Minor);
        }

        /// <summary>
        /// Gets the product informational version information.
        /// </summary>
        public string InformationalVersion => s_AppInformation.InformationalVersion!;

        /// <summary>
        /// Specifies whether the product informational version information indicated that
        /// this is a prerelease version.
        /// </summary>
        bool? m_IsPrereleaseVersion;

        /// <summary>
        /// Gets whether the product informational version information indicated that this is a prerelease version.
        /// </summary>
        public bool IsPrereleaseVersion
        {
            get
            {
                // The nullable field caches the result once it has been computed under the lock.
                lock (m_SyncRoot)
                    return m_IsPrereleaseVersion ?? (m_IsPrereleaseVersion = EvalisIPrereleaseVersion()).GetValueOrDefault();
            }
        }

        bool EvalisIPrereleaseVersion()
        {
            // Any informational version containing "EAP", in any case, counts as prerelease.
            return InformationalVersion.Contains("EAP", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Specifies the tidy version field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string? m_TidyVersion;

        /// <summary>
        /// Gets the tidy version in a form that is good for display.
        /// </summary>
        public string TidyVersion => m_TidyVersion ?? (m_TidyVersion = CreateTidyVersion());

        /// <summary>
        /// Prerelease shows three parts plus a tag, e.g. "2023.4.512 EAP"; release shows two, e.g.
        /// "2023.4".
        /// </summary>
        string CreateTidyVersion()
        {
            var version = Version;

            if (IsPrereleaseVersion)
            {
                return FormattableString.Invariant($"{version.ToString(3)} EAP");
            }
            else
                return version.ToString(2);
        }
    }
}
