/*
 * Reports its serialized size and writes itself through a BinaryWriter.
 */
using System.IO;

interface IBinarySerializable
{
    int GetSerializedSize();
    void WriteTo(BinaryWriter writer);
}
