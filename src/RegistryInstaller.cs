/*
 * Writes and removes named string entries under a registry path taken from a RuntimeInstallation,
 * all under HKEY_LOCAL_MACHINE. Both key paths are built from the installation path on first use
 * and cached. Register needs an existing Uninstall subkey, creates the entries key if needed and
 * stores the value as the default value of a subkey named by the caller; Unregister deletes that
 * subkey and reports whether it did.
 */
using System;
using Microsoft.Win32;

internal sealed class RegistryInstaller
{
    private RuntimeInstallation _installation;

    private string _rootKeyPath;

    private string _entriesKeyPath;
    private int _registrationCount;

    internal RegistryInstaller( RuntimeInstallation installation )
    {
        _installation = installation;
    }

    /// <summary>
    /// For an install path of Software\X this yields Software\X\CurrentVersion\Uninstall; the path
    /// is read only once, so a different path returned later is not used.
    /// </summary>
    private string GetRootKeyPath( )
    {
        if ( _rootKeyPath == null )
            _rootKeyPath = _installation.GetInstallPath( ) + @"\CurrentVersion\Uninstall";

        return _rootKeyPath;
    }

    private string GetEntriesKeyPath( )
    {
        if ( _entriesKeyPath == null )
            _entriesKeyPath = _installation.GetInstallPath( ) + @"\";

        return _entriesKeyPath;
    }

    private void EnsureRootExists( )
    {
        using ( var key = Registry.LocalMachine.OpenSubKey( GetRootKeyPath( ), false ) )
        {
            if ( key == null )
                throw new Exception( "No installation found." );
        }
    }

    private RegistryKey OpenEntriesKey( bool create, bool required )
    {
        var uninstallKeyTemp = GetEntriesKeyPath( );

        RegistryKey result = null;

        // In create mode the entries key is created only when the install key itself exists, so a
        // missing installation yields null rather than a new key tree.
        if ( create )
        {
            using var installKey = Registry.LocalMachine.OpenSubKey( _installation.GetInstallPath( ), false );

            if ( installKey != null )
                result = Registry.LocalMachine.CreateSubKey( uninstallKeyTemp );
        }
        else
        {
            result = Registry.LocalMachine.OpenSubKey( uninstallKeyTemp, true );
        }

        if ( required && result == null )
        {
            throw new Exception( $"Failed to create uninstall key '{uninstallKeyTemp}'." );
        }

        return result;
    }

    private static void ValidateKeyName( string keyName )
    {
        if ( keyName == null )
            throw new ArgumentNullException( nameof( keyName ) );
        if ( keyName.Length == 0 )
            throw new ArgumentException( $"Invalid registry key name '{keyName}'.", nameof( keyName ) );
    }

    public void Register( string keyName, string keyValue )
    {
        ValidateKeyName( keyName );

        if ( keyValue == null )
            throw new ArgumentNullException( nameof( keyValue ) );

        EnsureRootExists( );

        using ( var entriesKey = OpenEntriesKey( true, true ) )
        using ( var entryKey = entriesKey.CreateSubKey( keyName ) )
        {
            // A null name writes the key's default, unnamed value.
            entryKey.SetValue( null, keyValue );
        }

        _registrationCount++;
    }

    public bool Unregister( string keyName )
    {
        ValidateKeyName( keyName );

        // Opens in create mode without requiring the key, so removal may create the entries key
        // when the install key exists, and returns false when it does not.
        using ( var entriesKey = OpenEntriesKey( true, false ) )
        {
            if ( entriesKey == null )
                return false;

            try
            {
                entriesKey.DeleteSubKey( keyName );
            }
            catch ( ArgumentException )
            {
                // This should occur if the key doesn't exist.
                return false;
            }
        }

        _registrationCount--;

        return true;
    }
}
