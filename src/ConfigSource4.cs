using System.Collections;
using System.ComponentModel.Composition;

/// <summary>
/// The properties of the error report being built (the exception and what else the reporter
/// records), which the report parts (AccessDeniedReporter, ErrorReportBuilder,
/// EnvironmentNameResolver) import through MEF and read.
/// </summary>
[Export]
internal sealed class ConfigSource4
{
    readonly Hashtable m_Properties = new Hashtable();

    public IDictionary GetProperties() => m_Properties;

    public IDictionary GetData() => m_Properties;

    public IDictionary GetEntries() => m_Properties;
}
