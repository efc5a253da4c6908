using Microsoft.Win32;

/// <summary>
/// Represents an installation provider which uses Windows registry.
/// </summary>
sealed class RegistryLocation : IRegistrySource, IInstallSource
{
    public RegistryLocation(
        IInstall scheme,
        RegistryView view,
        string subKeyName)
    {
        _scheme = scheme;
        _subKeyName = subKeyName;
        View = view;
    }

    IInstall _scheme;
    string _subKeyName;

    public RegistryView View { get; }

    /// <summary>
    /// Gets the registry sub-key that is opened by this provider.
    /// </summary>
    public RegistryKey OpenKey()
    {
        // The base key is disposed here, but the returned subkey stays open and belongs to the
        // caller to dispose.
        using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, View);

        // A missing subkey is reported as the product not being found, not as null.
        return baseKey.OpenSubKey(_subKeyName)
            ?? throw new ProductNotFoundException(string.Format(
                Strings.WindowsSdkRegistrySubKeyIsMissing,
                _scheme.DisplayName));
    }
}
