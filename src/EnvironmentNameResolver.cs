/// <summary>
/// Returns a fixed identifier string only when the imported entries report configuration "Release",
/// a title other than "Release", and a file version containing a dot; otherwise returns null.
/// </summary>
sealed class EnvironmentNameResolver : ComponentBase
{
    [System.ComponentModel.Composition.Import]
    private ConfigSource4 _propertyStore;

    public string ResolveEnvironmentName()
    {
        string instrumentationKey;

        System.Collections.IDictionary entries = _propertyStore.GetEntries();

        if (entries["AssemblyConfigurationAttribute"] as string != "Release")
        {
            return null;
        }

        if ((entries["AssemblyTitleAttribute"] as string == "Release"))
        {
            return null;
        }

        instrumentationKey = entries["AssemblyFileVersionAttribute"] as string;

        // A missing entry or a version with no dot, such as "7", yields null.
        if (instrumentationKey == null || !instrumentationKey.Contains("."))
        {
            return null;
        }
        return "c56be407-e130-4966-aaa3-0d1daf0";
    }
}
