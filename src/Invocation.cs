/*
 * Thin helpers over ISynchronizeInvoke that run delegates on the object's owning thread, either
 * waiting for them or not.
 */
using System.ComponentModel;

internal static class Invocation
{
    #region InvokeExtended

    public delegate T ValueDelegate<T>();

    public static T InvokeWithResult<T>(ISynchronizeInvoke synchronizeInvokeObject, ValueDelegate<T> f)
    {
        // Blocks until f has run on the owning thread, then casts its boxed result back to T.
        return (T)synchronizeInvokeObject.Invoke(f, null);
    }

    #endregion

    #region InvokeAction[Async]

    public delegate void ActionDelegate();

    public static void BeginInvokeAction(ISynchronizeInvoke synchronizeInvokeObject, ActionDelegate a)
    {
        // The IAsyncResult is discarded, so completion and exceptions are not observed here.
        synchronizeInvokeObject.BeginInvoke(a, null);
    }

    public static void InvokeAction(ISynchronizeInvoke synchronizeInvokeObject, ActionDelegate a)
    {
        synchronizeInvokeObject.Invoke(a, null);
    }

    public static void InvokeSafely(ISynchronizeInvoke synchronizeInvokeObject, ActionDelegate a)
    {
        // Calls the delegate directly when already on the owning thread, so no marshalled call is
        // made.
        if (synchronizeInvokeObject.InvokeRequired)
            InvokeAction(synchronizeInvokeObject, a);
        else
            a();
    }

    #endregion
}
