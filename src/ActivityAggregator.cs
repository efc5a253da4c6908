/*
 * Listens to every ActivitySource with full sampling and folds each stopped activity into an entry
 * keyed by source name and operation name. Each entry keeps a count, a total duration and the
 * slowest activity seen. Start takes the collected entries and passes them to TrackActivity,
 * largest total duration first. The stop callback and Start both use the shared dictionary while
 * holding a lock on it.
 */
#nullable enable

using Talrono.FX.Tuples;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Text;

[Export(typeof(IStartable))]
[Export(typeof(ActivityHandler))]
sealed partial class ActivityAggregator : ActivityHandler, IStartable, IDisposalMarker, IDisposable
{
    /// <summary>
    /// The listener is registered here, so activities are recorded from construction onward, before
    /// Start is ever called.
    /// </summary>
    public ActivityAggregator()
    {
        listener = new ActivityListener
        {
            ShouldListenTo = _ => true,
            Sample = SampleAllData,
            ActivityStopped = RecordActivity
        };

        ActivitySource.AddActivityListener(listener);
    }

    readonly ActivityListener listener;

    /// <summary>
    /// Both parts of the key are compared ordinally, so names that differ only in case are kept in
    /// separate entries.
    /// </summary>
    readonly Dictionary<(string SourceName, string OperationName), AggregateEntry> aggregates =
        new(ValueTupleEqualityComparer.Create(StringComparer.Ordinal, StringComparer.Ordinal));

    public void Dispose() => listener.Dispose();

    public void Start()
    {
        AggregateEntry[] aggregateActivities;

        lock (aggregates)
        {
            // With nothing recorded since the last run, no entries are tracked.
            if (aggregates.Count == 0)
                return;

            // The snapshot and the clear happen under one lock, so activities that stop while
            // entries are being tracked go into a fresh round.
            aggregateActivities = aggregates.Values.ToArray();
            aggregates.Clear();
        }

        // Sort by duration descending.
        foreach (var aggregateActivity in aggregateActivities.OrderByDescending(static e => e.totalDuration))
            TrackActivity(aggregateActivity);
    }

    /// <summary>
    /// This is the ActivityStopped callback, which can run on several threads at once, hence the
    /// lock.
    /// </summary>
    void RecordActivity(Activity activity)
    {
        var key = (activity.Source.Name, activity.OperationName);
        var duration = activity.Duration;

        lock (aggregates)
        {
            if (aggregates.TryGetValue(key, out var aggregateActivity))
            {
                // Take the longest activity.
                if (duration > aggregateActivity.slowest.Duration)
                    aggregateActivity.slowest = activity;

                aggregateActivity.totalDuration += duration;
                ++aggregateActivity.count;
            }
            else
            {
                // A new entry starts with count 1 from its field initializer.
                aggregates.Add(key, new()
                {
                    slowest = activity,
                    totalDuration = duration
                });
            }
        }
    }

    public void MarkDisposed()
    {
    }

    internal static ActivitySamplingResult SampleAllData(ref ActivityCreationOptions<ActivityContext> options) =>
        ActivitySamplingResult.AllData;

    /// <summary>
    /// Writes the titled header before the first tag, a separator between tags and a closing part
    /// after the last one; an empty sequence writes nothing.
    /// </summary>
    internal static void AppendTags<TValue>(StringBuilder builder, IEnumerable<KeyValuePair<string, TValue>> tags, string title)
    {
        bool any = false;

        foreach (var tag in tags)
        {
            if (!any)
            {
                builder.AppendFormat(StringTable4.airm(-662115018), title);
                any = true;
            }
            else
            {
                builder.Append(StringTable4.airm(-662455253));
            }

            builder.AppendFormat(StringTable4.airm(-662114874), tag.Key, tag.Value);
        }

        if (any)
            builder.Append(StringTable4.airm(-662114864));
    }

    sealed partial class AggregateEntry
    {
        /// <summary>
        /// This is always set when RecordActivity creates the entry.
        /// </summary>
        public Activity slowest = null!;

        public TimeSpan totalDuration;

        public int count = 1;
    }
}
