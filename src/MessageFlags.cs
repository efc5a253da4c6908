/// <summary>
/// How a binary markup record (<see cref="RecordBase2"/>) is laid out on the wire: a record of
/// variable size carries its length before its fields.
/// </summary>
[System.Flags]
internal enum MessageFlags
{
    None = 0,
    VariableSize = 1,
}
