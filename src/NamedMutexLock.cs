/*
 * Holds a named system mutex from construction until Dispose: the constructor opens or creates it
 * and blocks until it owns it, and Dispose releases and closes it. The name prefix depends on
 * localOnly, and a global mutex in an automated environment is created with a rule granting
 * everyone full control.
 */
using System;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

#nullable enable

sealed class NamedMutexLock : IDisposable
{
    public NamedMutexLock(string name, bool localOnly = false)
    {
        if (localOnly)
            mutex = CreateMutex(StringTable.GetString(1667136434) + name);
        else
        {
            var globalMutexName = StringTable.GetString(1667136416) + name;

            if (BuildEnvironment.IsAutomatedEnvironment())
                mutex = CreateMutex(globalMutexName);
            else
            {
                mutex = new Mutex(false, globalMutexName);
            }
        }

        try
        {
            // WaitOne still acquires an abandoned mutex, so that exception is ignored and
            // ownership is kept.
            mutex.WaitOne();
        }
        catch (AbandonedMutexException)
        {
        }
        catch
        {
            // Any other failure leaves nothing owned, so the mutex is closed before rethrowing.
            mutex.Dispose();
            mutex = null;
            throw;
        }
    }

    public void Dispose()
    {
        var m = mutex;
        // The field is null after the first call, so a repeated Dispose does nothing.
        if (m is not null)
        {
            m.ReleaseMutex();
            m.Dispose();
            mutex = null;
        }
    }

    Mutex? mutex;

    static Mutex CreateMutex(string name)
    {
        return new Mutex(false, name, out _, CreateMutexSecurity());
    }

    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
    internal static MutexSecurity? CreateMutexSecurity()
    {
        var result = new MutexSecurity();
        result.AddAccessRule(new MutexAccessRule(
            new SecurityIdentifier(WellKnownSidType.WorldSid, null),
            MutexRights.FullControl,
            AccessControlType.Allow));

        return result;
    }
}
