/// <summary>
/// One part of a key pair (<see cref="KeyPair"/>), as a <see cref="ValueHolder4"/> holds it.
/// </summary>
internal interface IValueOwner
{
}
