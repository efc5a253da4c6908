/*
 * Decodes a blob of compressed integers into a lazy sequence of records. Each record pairs a
 * document handle and an offset with an optional start and end line and column. Most values are
 * deltas from the previous record.
 */
using System;
using System.Collections.Generic;

internal static partial class IndexMath {
    internal static IEnumerable<AssemblyIdentity3> ReadRecords(byte[] blob, PackedHandle document) {
        AssemblyIdentity3 current = new AssemblyIdentity3(document, -1);
        int position = 0;
        int previousLine = -1;
        ushort previousColumn = 0;
        while (position < blob.Length) {
            PackedHandle currentDocument = current.GetOrigin();
            int offset;
            // The first record begins with a value that is read and thrown away. A document row
            // follows only if the starting handle has offset zero, and then comes an absolute
            // offset.
            if (position == 0) {
                OperandCodec.ReadCompressedInt(blob, position, out position);
                if (currentDocument.GetOffset() == 0u) {
                    int row = OperandCodec.ReadCompressedInt(blob, position, out position);
                    currentDocument = new PackedHandle(HandleKind.Document, row);
                }
                offset = OperandCodec.ReadCompressedInt(blob, position, out position);
            }
            else {
                int delta;
                // A zero offset delta is not a record but a change of document. The next value is
                // the new document row, and reading repeats until a nonzero delta appears.
                while (true) {
                    delta = OperandCodec.ReadCompressedInt(blob, position, out position);
                    if (delta != 0) {
                        break;
                    }
                    int row = OperandCodec.ReadCompressedInt(blob, position, out position);
                    currentDocument = new PackedHandle(HandleKind.Document, row);
                }
                offset = IndexMath.AddBoundedOffset(current.GetStart(), delta);
            }
            int deltaLines = OperandCodec.ReadCompressedInt(blob, position, out position);
            int deltaColumns;
            // The column delta is unsigned when the record stays on one line, and signed
            // otherwise.
            if (deltaLines == 0) {
                deltaColumns = OperandCodec.ReadCompressedInt(blob, position, out position);
            }
            else {
                deltaColumns = OperandCodec.ReadSignedCompressed(blob, position, out position);
            }
            // When both deltas are zero, the record is yielded with no line data. previousLine and
            // previousColumn are left as they were, so later positions still build on the last
            // full record.
            if (deltaLines == 0 && deltaColumns == 0) {
                current = new AssemblyIdentity3(currentDocument, offset);
                yield return current;
                continue;
            }
            int line;
            ushort column;
            if (previousLine < 0) {
                line = OperandCodec.ReadCompressedInt(blob, position, out position);
                int value = OperandCodec.ReadCompressedInt(blob, position, out position);
                if (value > ushort.MaxValue) {
                    throw new BadImageFormatException(StringTable4.airm(-662155388));
                }
                column = (ushort)value;
            }
            else {
                line = IndexMath.AddBoundedOffset(previousLine, OperandCodec.ReadSignedCompressed(blob, position, out position));
                column = IndexMath.AddUShortOffset(previousColumn, OperandCodec.ReadSignedCompressed(blob, position, out position));
            }
            previousLine = line;
            previousColumn = column;
            current = new AssemblyIdentity3(currentDocument, offset, line, column, IndexMath.AddBoundedOffset(line, deltaLines), IndexMath.AddUShortOffset(column, deltaColumns));
            yield return current;
        }
    }
}
