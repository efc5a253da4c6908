/*
 * Converts a FileVersionInfo's product version parts, not its file version parts, into a four-part
 * Version.
 */
using System;
using System.Diagnostics;

static class FileVersionExtensions
{
    public static Version ToVersion(this FileVersionInfo self)
    {
        return new Version(
            self.ProductMajorPart,
            self.ProductMinorPart,
            self.ProductBuildPart,
            self.ProductPrivatePart);
    }
}
