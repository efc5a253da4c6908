/// <summary>
/// The owner flags of a member record (MarkupBinaryWriter.WriteMemberRecord); the tree names no
/// value of them.
/// </summary>
internal enum MemberFlags2
{
}
