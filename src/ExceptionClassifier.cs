/*
 * Classifies exceptions as transient: control-flow ones, I/O errors and timeouts count as
 * transient, and all others do not.
 */
using Talrono.FX;
using System;

static class ExceptionClassifier
{
    public static bool IsTransient(Exception ex)
    {
        if (ex.IsControlFlowException())
            return true;

        // This check must come before the IOException test, since EndOfStreamException derives
        // from IOException.
        if (ex is System.IO.EndOfStreamException)
            return false;

        if (ex is System.IO.IOException)
            return true;

        if (ex is TimeoutException)
            return true;

        return false;
    }
}
