using System;
using System.Diagnostics;

partial class ActivityAggregator
{
    /// <summary>
    /// What TrackActivity and TraceActivity read of an entry: its slowest activity, the total
    /// duration and the count.
    /// </summary>
    sealed partial class AggregateEntry
    {
        public Activity Activity => slowest;

        public TimeSpan AggregateDuration => totalDuration;

        public int GetCount() => count;
    }
}
