/*
 * Disposable connection details: host and address getters, and host and secure setters.
 */
using System;

interface IConnectionInfo : IDisposable
{
    string GetHost();
    string GetAddress();
    void SetSecure(bool secure);
    void SetHost(string host);
}
