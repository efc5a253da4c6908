/*
 * Builds per-user named mutex locks. The lock name puts the caller's name between two StringTable
 * strings and appends a user id. That id is hashed from the local application data path with
 * SHA-256, computed once and cached.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Talrono.FX.Data.Encoding;

#nullable enable

static class InstanceLockProvider
{
    /// <summary>
    /// Acquires an application-wide named lock.
    /// </summary>
    public static IDisposable AcquireScopedLock(string name) => new NamedMutexLock(StringTable.GetString(1667136348) + name + StringTable.GetString(1667136329) + GetUserId());

    static string? cachedUserId;

    static string? GetUserId()
    {
        return cachedUserId ??= ComputeUserId();
    }

    static string? ComputeUserId()
    {
        // Use user identifier to isolate mutexes between non-interacting processes.
        var id = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        var id_bytes = Encoding.UTF8.GetBytes(id);
        byte[] hash;

        using (var sha = SHA256.Create())
            hash = sha.ComputeHash(id_bytes);

        // Only the first 12 of the 32 SHA-256 bytes go into the id.
        return Base64Url.GetString(hash.AsSpan(0, 12));
    }
}
