/// <summary>
/// The usage record of one kind of operation that ActivityAggregator sends to the CEIP service:
/// the record's name, the activity source and operation, the slowest run's duration, the total
/// duration and count of the runs, and the slowest run's tags and baggage. The service reads its
/// properties by name.
/// </summary>
internal sealed class OperationRecord<TEvent, TSource, TOperation, TDuration, TAggregateDuration, TCount, TTags, TBaggage>
{
    public OperationRecord(TEvent @event, TSource source, TOperation operation, TDuration duration, TAggregateDuration aggregateDuration, TCount count, TTags tags, TBaggage baggage)
    {
        Event = @event;
        Source = source;
        Operation = operation;
        Duration = duration;
        AggregateDuration = aggregateDuration;
        Count = count;
        Tags = tags;
        Baggage = baggage;
    }

    public TEvent Event { get; }

    public TSource Source { get; }

    public TOperation Operation { get; }

    public TDuration Duration { get; }

    public TAggregateDuration AggregateDuration { get; }

    public TCount Count { get; }

    public TTags Tags { get; }

    public TBaggage Baggage { get; }
}
