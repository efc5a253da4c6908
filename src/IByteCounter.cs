/// <summary>
/// Returns an int count for a byte array, over a given length or all of it.
/// </summary>
interface IByteCounter
{
    int CountBytes(byte[] data, int length);
    int CountAllBytes(byte[] data);
}
