/*
 * Builds a fixed multi-line message only for one narrow failure case found in the imported
 * configuration data, and returns null in every other case.
 */
using Talrono.FX;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;

sealed class ErrorReportBuilder : ComponentBase
{
    [Import]
    ConfigSource4 m_ConfigSource = default!;

    public string? BuildReport()
    {
        var data = m_ConfigSource.GetData();
        // One data entry must equal a particular string-table value before anything else is
        // examined; any other value, or a value that is not a string, gives null.
        if (data[StringTable4.GetString(-662464505)] as string != StringTable4.GetString(-662462935))
            return null;

        var exception = data[StringTable4.GetString(-662464178)] as Exception;
        // Takes the last exception in the inner-exception chain; a missing or non-exception entry
        // leaves null, which the type test below rejects.
        var innermost = exception == null ? null : ExceptionExtensions.InnerExceptions(exception).LastOrDefault();
        if (innermost is not IndexOutOfRangeException)
            return null;

        // Only index errors thrown from code in the assembly that defines ServiceContext2 qualify.
        if (innermost.TargetSite.DeclaringType.Assembly != typeof(ServiceContext2).Assembly)
            return null;

        return new StringBuilder(StringTable4.GetString(-662462917))
            .AppendLine()
            .AppendLine(StringTable4.GetString(-662462779))
            .AppendLine(StringTable4.GetString(-662462792))
            .ToString();
    }
}
