/*
 * A sealed Log subclass that only its own code can construct.
 */
using System.Diagnostics;

using Talrono.FX.Diagnostics;

sealed partial class DefaultLog : Log
{
    DefaultLog()
    {
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static readonly DefaultLog Instance = new DefaultLog();
}
