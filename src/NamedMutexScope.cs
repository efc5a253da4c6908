/*
 * Holds a system-wide named mutex for the lifetime of a using scope: the constructor blocks until
 * the mutex is acquired, and Dispose releases and closes it.
 */
using System;
using System.Threading;

readonly ref struct NamedMutexScope : IDisposable
{
    readonly Mutex m_Mutex;

    public NamedMutexScope(string name)
    {
        this.m_Mutex = new Mutex(false, ResourceStrings.Get(-939557613) + name);
        try
        {
            // A mutex abandoned by another holder is still acquired when AbandonedMutexException
            // is thrown, so that exception is ignored; any other failure disposes the handle
            // before rethrowing.
            this.m_Mutex.WaitOne();
        }
        catch (AbandonedMutexException)
        {
            // eat
        }
        catch
        {
            this.m_Mutex.Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        this.m_Mutex.ReleaseMutex();
        this.m_Mutex.Dispose();
    }
}
