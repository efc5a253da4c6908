/*
 * Holds an enabled flag and two required data sources, rejecting a null source at construction;
 * the values never change afterwards and are read back through the getters.
 */
using System;

internal sealed class EndpointPair2
{
    readonly bool enabled;
    readonly DataSource2 first;
    readonly DataSource2 second;

    public EndpointPair2(bool enabled, DataSource2 first, DataSource2 second)
    {
        if (first == null)
            throw new ArgumentNullException(StringTable4.GetString(-662457684));
        if (second == null)
            throw new ArgumentNullException(StringTable4.GetString(-662457666));

        this.enabled = enabled;
        this.first = first;
        this.second = second;
    }

    public bool IsEnabled() => enabled;

    public DataSource2 GetFirst() => first;

    public DataSource2 GetSecond() => second;
}
