/// <summary>
/// Cursor contracts: a source hands out a status that reports completion, returns its current item
/// and advances.
/// </summary>
internal interface IRecordSource
{
    IStatus GetStatus();
}

internal interface ISequence<T> : IRecordSource
{
    ITypedStatus<T> GetEnumerator();
}

internal interface IResettable
{
    void Reset();
}

internal interface IStatus
{
    bool IsComplete();

    object Current();

    void Advance();
}

internal interface ITypedStatus<T> : IStatus, IResettable
{
    new T Current();
}
