/*
 * Turns an execution kind into a registry-style path and a process name. BuildPath and ResolvePath
 * assemble the same tail: fixed text-table segments, a folder name chosen by kind, a backslash,
 * and the major version and rank formatted together. BuildPath adds an extra segment in 64-bit
 * processes. ResolvePath works only in registry mode and prefixes either a local root or a
 * remote-machine root. Subclasses change the result by overriding GetFolderName, GetMajorVersion,
 * GetDefaultRank and GetProcessName.
 */
using System;
using System.Text;

class RuntimeLocator : IPathResolver
{
    public RuntimeLocator(ExecutionState kind)
    {
        m_Kind = kind;
    }

    ExecutionState m_Kind;

    public ExecutionState GetKind() => m_Kind;

    public virtual string BuildPath()
    {
        var builder = new StringBuilder(TextTable.GetString(1291584031));
        // IntPtr.Size is 8 in a 64-bit process, so the extra segment depends on the process's
        // bitness, not the OS's.
        if (IntPtr.Size >= 8)
            builder.Append(TextTable.GetString(1291584015));
        builder.Append(TextTable.GetString(1291584124));

        string? folderName = GetFolderName();
        // A kind with no folder, such as Extended in this base class, makes path building throw
        // instead of returning a partial path.
        if (string.IsNullOrEmpty(folderName))
            throw new NotSupportedException(TextTable.GetString(1291584107));

        builder.Append(folderName);
        builder.Append('\\');
        // In the base class this formats major 8 and rank 0 into the final segment.
        builder.AppendFormat(TextTable.GetString(1291584953), GetMajorVersion(), GetDefaultRank());
        return builder.ToString();
    }

    public virtual string? ResolvePath(string? machineName, PathMode mode)
    {
        if (mode == PathMode.Registry)
        {
            var builder = new StringBuilder();
            // A null machine name means the local machine. Otherwise the name follows a prefix and
            // is closed with a backslash.
            if (machineName == null)
                builder.Append(TextTable.GetString(1291583726));
            else
                builder.Append(TextTable.GetString(1291583728)).Append(machineName).Append('\\');

            builder.Append(TextTable.GetString(1291584031));
            builder.Append(TextTable.GetString(1291584124));

            string? folderName = GetFolderName();
            if (string.IsNullOrEmpty(folderName))
                throw new NotSupportedException(TextTable.GetString(1291584107));

            builder.Append(folderName);
            builder.Append('\\');
            builder.AppendFormat(TextTable.GetString(1291584953), GetMajorVersion(), GetDefaultRank());
            return builder.ToString();
        }

        // Any mode other than Registry yields null.
        return null;
    }

    protected virtual string? GetFolderName()
    {
        switch (m_Kind)
        {
            case ExecutionState.Primary:
                return TextTable.GetString(1291584939);
            case ExecutionState.Tertiary:
                return TextTable.GetString(1291584920);
            case ExecutionState.Secondary:
                return TextTable.GetString(1291584904);
            case ExecutionState.Quaternary:
                return TextTable.GetString(1291584999);
            default:
                return null;
        }
    }

    public virtual int GetMajorVersion() => 8;

    public virtual int GetDefaultRank() => 0;

    public virtual string GetProcessName()
    {
        // Unlike GetFolderName, Primary and unknown kinds share the default process name here, and
        // Quaternary reuses the same text as its folder name.
        switch (m_Kind)
        {
            case ExecutionState.Tertiary:
                return TextTable.GetString(1291584982);
            case ExecutionState.Secondary:
                return TextTable.GetString(1291584966);
            case ExecutionState.Quaternary:
                return TextTable.GetString(1291584999);
            default:
                return TextTable.GetString(1291584822);
        }
    }

    /// <summary>
    /// An overridable hook that does nothing in the base class.
    /// </summary>
    public virtual void Initialize()
    {
    }
}
