namespace Talrono.Evsatia.NET.Deployment
{
    using Talrono.FX;
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// The product integrity service.
    /// </summary>
    public sealed class ProductIntegrityService : IProductIntegrityService
    {
        public ProductIntegrityService()
        {
        }

        static readonly IProductIntegrityService LazyDefault = new ProductIntegrityService();

        /// <summary>
        /// Gets the integrity service singleton.
        /// </summary>
        [Export]
        public static IProductIntegrityService Default => LazyDefault;

        /// <summary>
        /// Verifies if the executable is consistent.
        /// </summary>
        /// <param name="filePath">The executable path.</param>
        /// <returns>
        /// <see langword="true"/> if the specified executable is consistent, otherwise, <see langword="false"/>.
        /// </returns>
        public bool VerifyExecutable(string filePath)
        {
            // Any failure to read an assembly name yields false rather than an exception.
            if (filePath == null)
                throw new ArgumentNullException(nameof(filePath));

            AssemblyName? asmName = null;

            try
            {
                asmName = AssemblyName.GetAssemblyName(filePath);
            }
            catch (BadImageFormatException)
            {
                // Maybe we are facing a .NET Core apphost?
                if (filePath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    // A ".exe" that is not a managed image may sit beside a ".dll" of the same
                    // name holding the assembly.
                    var dllPath = Path.ChangeExtension(filePath, ".dll");
                    if (File.Exists(dllPath))
                    {
                        try
                        {
                            asmName = AssemblyName.GetAssemblyName(dllPath);
                        }
                        catch { }
                    }
                }
            }
            catch { }

            if (asmName == null)
                return false;

            // The file passes only when its public key token matches this assembly's own token.
            var absoluteToken = asmName.GetPublicKeyToken();
            var referenceToken = typeof(ProductIntegrityService).Assembly.GetName().GetPublicKeyToken();
            if (!ArrayEqualityComparer.Equals<byte>(absoluteToken, referenceToken))
                return false;

            return true;
        }
    }
}
