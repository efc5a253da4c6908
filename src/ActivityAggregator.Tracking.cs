/*
 * Sends one aggregated activity entry to the Ceip service as an operation record, then writes the
 * same figures, tags and baggage as a trace line. Defining TRACE here keeps the TraceActivity call
 * compiled into TrackActivity.
 */
#define TRACE

using Talrono.Evsatia.NET.Ceip;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Text;

internal sealed partial class ActivityAggregator : ActivityHandler, IStartable, IDisposalMarker, IDisposable
{
    static void TrackActivity(AggregateEntry entry)
    {
        Activity activity = entry.Activity;

        // The record carries both the activity's own duration and the entry's aggregate duration
        // and count.
        CeipService.TrackLogObject(
            new OperationRecord<string, string, string, TimeSpan, TimeSpan, int, IEnumerable<KeyValuePair<string, object>>, IEnumerable<KeyValuePair<string, string>>>(
                StringTable4.GetString(-662114997),
                activity.Source.Name,
                activity.OperationName,
                activity.Duration,
                entry.AggregateDuration,
                entry.GetCount(),
                activity.TagObjects,
                activity.Baggage));

        TraceActivity(entry);
    }

    /// <summary>
    /// Calls to this method are removed at compile time wherever TRACE is not defined in the
    /// calling file.
    /// </summary>
    [Conditional("TRACE")]
    static void TraceActivity(AggregateEntry entry)
    {
        Activity activity = entry.Activity;

        var builder = new StringBuilder();
        builder.AppendFormat(
            StringTable4.GetString(-662114977),
            activity.Source.Name,
            activity.OperationName,
            activity.Duration.ToString(),
            entry.AggregateDuration.ToString(),
            entry.GetCount());

        AppendTags<object>(builder, activity.TagObjects, StringTable4.GetString(-662115025));
        AppendTags<string>(builder, activity.Baggage, StringTable4.GetString(-662115036));

        Trace.WriteLine(builder.ToString());
    }
}
