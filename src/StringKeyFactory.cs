/*
 * Wraps a possibly null name in a new ToolchainLocator, returned as LocatorResult.
 */
#nullable enable

static class StringKeyFactory
{
    public static LocatorResult CreateFromName(string? name) => new ToolchainLocator(name);
}
