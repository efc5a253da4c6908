using System.Collections.Generic;

static class EnumerationFactory
{
    /// <summary>
    /// InclMaj and InclMin are independent flags; with neither set the result is empty.
    /// </summary>
    public static IEnumerable<string> EnumerateProfileNames(ComponentFilter filter)
    {
        if ((filter & ComponentFilter.InclMaj) != 0)
        {
            yield return TextTable.jt(1291584822);
        }

        if ((filter & ComponentFilter.InclMin) != 0)
        {
            yield return TextTable.jt(1291584169);
            yield return TextTable.jt(1291584982);
            yield return TextTable.jt(1291584966);
            yield return TextTable.jt(1291584999);
            yield return TextTable.jt(1291584050);
            yield return TextTable.jt(1291584034);
        }
    }

    /// <summary>
    /// Output is grouped by component, the major item first, then its minor items; callers may
    /// depend on this order.
    /// </summary>
    public static IEnumerable<RuntimeInstallation> EnumerateItems(ComponentFilter filter)
    {
        bool includeMajor = (filter & ComponentFilter.InclMaj) != 0;
        bool includeMinor = (filter & ComponentFilter.InclMin) != 0;

        if (includeMajor)
            yield return new(ComponentState.V8, ExecutionState.U0);
        if (includeMinor)
        {
            yield return new(ComponentState.V8, ExecutionState.U1);
            yield return new(ComponentState.V8, ExecutionState.U2);
            yield return new(ComponentState.V8, ExecutionState.U3);
        }

        if (includeMajor)
            yield return new(ComponentState.V81, ExecutionState.U0);
        if (includeMinor)
        {
            yield return new(ComponentState.V81, ExecutionState.U1);
            yield return new(ComponentState.V81, ExecutionState.U2);
            yield return new(ComponentState.V81, ExecutionState.U3);
        }

        if (includeMajor)
            yield return new(ComponentState.V82, ExecutionState.U0);
        if (includeMinor)
        {
            // V82 is the only component with a fourth minor item, U4.
            yield return new(ComponentState.V82, ExecutionState.U1);
            yield return new(ComponentState.V82, ExecutionState.U2);
            yield return new(ComponentState.V82, ExecutionState.U3);
            yield return new(ComponentState.V82, ExecutionState.U4);
        }

        if (includeMajor)
            yield return new(ComponentState.V9, ExecutionState.U0);
        if (includeMinor)
        {
            // From V9 on the minor items are U5, U6, U3 instead of U1 to U3.
            yield return new(ComponentState.V9, ExecutionState.U5);
            yield return new(ComponentState.V9, ExecutionState.U6);
            yield return new(ComponentState.V9, ExecutionState.U3);
        }

        if (includeMajor)
            yield return new(ComponentState.V2020, ExecutionState.U0);
        if (includeMinor)
        {
            yield return new(ComponentState.V2020, ExecutionState.U5);
            yield return new(ComponentState.V2020, ExecutionState.U6);
            yield return new(ComponentState.V2020, ExecutionState.U3);
        }

        if (includeMajor)
            yield return new(ComponentState.V2021, ExecutionState.U0);
        if (includeMinor)
        {
            yield return new(ComponentState.V2021, ExecutionState.U5);
            yield return new(ComponentState.V2021, ExecutionState.U6);
            yield return new(ComponentState.V2021, ExecutionState.U3);
        }

        if (includeMajor)
            yield return new(ComponentState.V2022, ExecutionState.U0);
        if (includeMinor)
        {
            yield return new(ComponentState.V2022, ExecutionState.U5);
            yield return new(ComponentState.V2022, ExecutionState.U6);
            yield return new(ComponentState.V2022, ExecutionState.U3);
        }
    }
}
