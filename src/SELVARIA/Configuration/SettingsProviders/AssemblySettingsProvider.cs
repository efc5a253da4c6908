/*
 * Builds and caches the per-user XML settings file path for a settings type, so the base provider
 * knows which document to load and save. The path is the roaming or local application data folder,
 * then the sanitized vendor name, then the assembly name joined to a hash-derived tag, then the
 * type name with ".config". The owner assembly comes from SelectAssembly, which also supplies the
 * version the base class uses for per-version subfolders. Results are cached per type, roaming
 * flag and owner assembly.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Talrono.FX;
using Talrono.FX.AppModel;
using Talrono.FX.Data.Encoding;

namespace SELVARIA.Configuration.SettingsProviders
{
    /// <summary>
    /// Provides data storage and retrieval for an application's settings. Typically used for standard assemblies.
    /// (See the <see cref="PortableSettingsProvider"/> for portable applications.)
    /// </summary>
    public class AssemblySettingsProvider : XmlSettingsProviderBase
    {
        /// <summary>
        /// Read and written only under a lock on itself; entries are never removed.
        /// </summary>
        readonly Dictionary<(Type type, bool isRoaming, Assembly owner), string> m_FilePathCache = new();

        protected override string SelectXmlDocumentFilePath(SettingsContext context, SettingsProperty property)
        {
            // The context must carry the settings type, otherwise InvalidOperationException is
            // thrown.
            var type = (Type?)context[SettingsContextKeys.SettingsType];
            if (type is null)
                throw new InvalidOperationException();

            var isRoaming = IsRoaming(property);

            // An override of SelectAssembly may return null, so the settings type's own assembly
            // is the fallback owner.
            var assembly = SelectAssembly(context, property) ?? type.Assembly;

            lock (m_FilePathCache)
            {
                var cacheKey = (type, isRoaming, assembly);
                // A path is computed once per key, so a later change to ApplicationName does not
                // move an already resolved file.
                if (!m_FilePathCache.TryGetValue(cacheKey, out var filePath))
                {
                    filePath = SelectXmlDocumentFilePath(type, isRoaming, assembly);
                    m_FilePathCache.Add(cacheKey, filePath);
                }

                return filePath;
            }
        }

        string SelectXmlDocumentFilePath(Type settingsType, bool isRoaming, Assembly settingsOwner)
        {
            var appInfo = AppInformation.For(settingsOwner);

            var vendorName = appInfo.CompanyName;
            var productName = appInfo.ProductName;

            var name = settingsOwner.GetName();

            // The fallback runs only when CompanyName is null: ApplicationName first, then the
            // assembly's simple name if that is null or empty.
            if (vendorName is null)
            {
                vendorName = ApplicationName;
                if (string.IsNullOrEmpty(vendorName))
                    vendorName = name.Name!;
            }

            //
            // Construct the application data directory.
            //

            var generatorHash = new List<byte>();

            // With a public key token, the token is hashed and the folder does not depend on where
            // the assembly lives; otherwise the assembly's location string is hashed, so each
            // install location gets its own folder.
            var publicKeyToken = name.GetPublicKeyToken().Nullify();
            if (publicKeyToken is not null)
            {
                generatorHash.AddRange(publicKeyToken);
            }
            else
            {
                // Extract location of the assembly which provides us with type implementing settings.
                var settingsOwnerAssembly = settingsOwner.ManifestModule.Assembly;
                generatorHash.AddRange(Encoding.UTF8.GetBytes(settingsOwnerAssembly.CodeBase ?? settingsOwnerAssembly.Location));
            }

            if (productName != null)
                generatorHash.AddRange(Encoding.UTF8.GetBytes(productName));

            using var hasher = SHA256.Create();
            // SHA-256 is cut to 20 bytes (160 bits), which Base32 without padding turns into 32
            // characters (160 / 5).
            var hash = hasher.ComputeHash(generatorHash.ToArray()).Take(20).ToArray();
            var generator = Base32.GetString(hash, DataEncodingOptions.NoPadding).ToLowerInvariant();

            var versionPath = new StringBuilder();
            versionPath.Append(name.Name);
            // The separator shows which input was hashed: '_' for a public key token, '~' for a
            // location.
            if (publicKeyToken != null)
                versionPath.Append('_');
            else
                versionPath.Append('~');
            versionPath.Append(generator);
            var subDirectory = versionPath.ToString();

            var filePath = new StringBuilder();

            // Properties marked as roaming go under the roaming profile folder; all others go
            // under the local one.
            var specialFolder = isRoaming ?
                Environment.SpecialFolder.ApplicationData :
                Environment.SpecialFolder.LocalApplicationData;

            filePath.Append(Environment.GetFolderPath(specialFolder)).Append(Path.DirectorySeparatorChar);
            SanitizeFilePathComponent(filePath, vendorName);
            filePath.Append(Path.DirectorySeparatorChar);
            // Example: vendor "My Vendor", assembly "App" with a token, type "Settings" gives
            // <LocalAppData>\My_Vendor\App_<32 chars>\Settings.config.
            filePath.Append(subDirectory).Append(Path.DirectorySeparatorChar).Append(settingsType.Name).Append(".config");

            return filePath.ToString();
        }

        static void SanitizeFilePathComponent(StringBuilder s, string s2)
        {
            // Spaces and every invalid file name character become '_'; the result is appended to
            // the builder, not returned.
            var invalidChars = new HashSet<char> { ' ' };
            invalidChars.UnionWith(Path.GetInvalidFileNameChars());

            foreach (var c in s2)
            {
                var c2 = invalidChars.Contains(c) ? '_' : c;
                s.Append(c2);
            }
        }

        /// <summary>
        /// Selects the assembly that owns the settings.
        /// The default implementation uses <see cref="SettingsContextKeys.SettingsAssembly"/>
        /// and <see cref="SettingsContextKeys.SettingsType"/> context keywords in that order.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        protected virtual Assembly? SelectAssembly(SettingsContext context, SettingsProperty property)
        {
            // The explicit SettingsAssembly context entry wins over the settings type's assembly.
            var assembly = context[SettingsContextKeys.SettingsAssembly] as Assembly;
            if (assembly != null)
                return assembly;

            var type = (Type?)context[SettingsContextKeys.SettingsType];
            if (type != null)
                return type.Assembly;

            return null;
        }

        protected override Version? GetCurrentVersion(SettingsContext context, SettingsProperty property)
        {
            // Null means the base class uses no version subfolder and finds no previous version.
            var assembly = SelectAssembly(context, property);
            if (assembly is null)
                return null;

            return assembly.GetName().Version;
        }

        public override void Initialize(string? name, System.Collections.Specialized.NameValueCollection? config)
        {
            // A missing or empty provider name is replaced by a default name before base
            // initialization.
            if (string.IsNullOrEmpty(name))
                name = "AssemblySettingsProvider";

            base.Initialize(name, config);
        }

        /// <summary>
        /// Activates the provider.
        /// </summary>
        public static void Use()
        {
        }
    }
}
