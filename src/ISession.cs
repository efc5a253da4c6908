/*
 * Disposable session that opens by name and applies protection flags.
 */
using System;

interface ISession : IDisposable
{
    void Open(string name);
    bool Protect(string name, ProtectionFlags flags);
}
