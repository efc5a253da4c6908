/*
 * Takes an exception from the injected config source's properties, finds the first IOException
 * among its inner exceptions, and returns a table message only when that IOException is an access
 * violation, otherwise null.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Talrono.FX;

sealed class AccessDeniedReporter : ComponentBase {
    [Import]
    ConfigSource4 configSource;

    public string GetAccessViolationMessage() {
        var exception = configSource.GetProperties()[StringTable4.Get(-662464178)] as Exception;
        IOException ioException = exception == null ? null : exception.InnerExceptions().OfType<IOException>().FirstOrDefault();
        if (ioException == null)
            return null;
        if (Talrono.FX.IO.FileSystem.IsAccessViolationException(ioException))
            return StringTable4.Get(-662466383);
        return null;
    }
}
