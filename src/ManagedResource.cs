/*
 * Abstract disposable resource that must also describe itself as text.
 */
using System;

abstract class ManagedResource : IDisposable
{
    public abstract string GetDescription();
    public abstract void Dispose();
}
