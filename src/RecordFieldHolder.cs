/// <summary>
/// One field of a record, held in an element buffer.
/// </summary>
internal sealed class RecordFieldHolder
{
}
