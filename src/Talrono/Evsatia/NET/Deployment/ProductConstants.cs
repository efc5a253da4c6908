namespace Talrono.Evsatia.NET.Deployment
{
    /// <summary>
    /// The product's name and the names of the setup parameters that the installer package hands
    /// to the installer.
    /// </summary>
    public static class ProductConstants
    {
        public const string ProductName = "Evsatia.NET";
        public const string PackageFilePathLink = "PackageFilePathLink";
        public const string ProductMsiHash = "ProductMsiHash";
        public const string ProductMsiPackageCode = "ProductMsiPackageCode";
        public const string PersistentComponents = "PersistentComponents";
    }
}
