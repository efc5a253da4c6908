/*
 * Decodes a metadata constant row into a boxed CLR value. It looks up the constant through the
 * reader, opens a blob reader on the constant's value and picks the read method from the
 * constant's element type. A nil row, a nil value handle, an unsupported element type, or a class
 * constant whose payload is not zero raises BadImageFormatException.
 */
using System;
using System.Text;

static class ConstantDecoder
{
    public static object? ReadConstant(this MetadataRowSource row, AssemblyReader reader)
    {
        if (row.IsNil())
            throw new BadImageFormatException();

        var constant = reader.GetConstant(row);
        var valueRef = constant.GetValue();
        if (valueRef.IsNil())
            throw new BadImageFormatException();

        var blob = reader.GetBlobReader(constant.GetValue());
        switch (constant.GetElementType())
        {
            case ElementType.Boolean:
                return blob.ReadBoolean();
            case ElementType.Char:
                return blob.ReadChar();
            case ElementType.I1:
                return blob.ReadSByte();
            case ElementType.I2:
                return blob.ReadInt16();
            case ElementType.I4:
                return blob.ReadInt32();
            case ElementType.I8:
                return blob.ReadInt64();
            case ElementType.U1:
                return blob.ReadByte();
            case ElementType.U2:
                return blob.ReadUInt16();
            case ElementType.U4:
                return blob.ReadUInt32();
            case ElementType.U8:
                return blob.ReadUInt64();
            case ElementType.R4:
                return blob.ReadSingle();
            case ElementType.R8:
                return blob.ReadDouble();
            case ElementType.String:
                // String constants take the whole remaining blob as UTF-16 little-endian text, so
                // a 6-byte blob gives a 3-character string and an empty blob gives an empty
                // string.
                return Encoding.Unicode.GetString(blob.ReadBytes(blob.GetRemainingLength()));
            case ElementType.Class:
                // A class-typed constant can only stand for null: its payload must be a four-byte
                // zero, and any other value is rejected.
                if (blob.ReadUInt32() != 0)
                    throw new BadImageFormatException();
                return null;
            default:
                throw new BadImageFormatException();
        }
    }
}
