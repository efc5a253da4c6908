/*
 * Turns a binary stream into a flat sequence of tokens through nested iterators: each yield of
 * true means kind, currentValue and currentNode describe one token, and false means stepping has
 * stopped. The table stepper emits members for the pending nodes, then a count and that many
 * struct or tuple headers, each descending through the array stepper. All steppers share those
 * fields, so a caller must read them before advancing.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed partial class BinaryGraphReader : IDisposable
{
    IEnumerable<bool> CreateHeaderStepper()
    {
        // The marker, node and identifier are read in this stream order; node and identifier are
        // repeated on the end token so start and end can be paired.
        var marker = (MarkerCode)reader.ReadByte();
        var node = ReadNextNode();
        var id = reader.ReadIdentifier();

        NodeKind endKind;
        switch (marker)
        {
            case MarkerCode.Struct:
                kind = NodeKind.StructStart;
                currentValue = id;
                currentNode = node;
                yield return true;
                endKind = NodeKind.StructEnd;
                break;

            case MarkerCode.Tuple:
                kind = NodeKind.TupleStart;
                currentValue = id;
                currentNode = node;
                yield return true;
                endKind = NodeKind.TupleEnd;
                break;

            default:
                throw new InvalidDataException(StringTable2.GetString(1680949004));
        }

        ResetFields();
        foreach (var step in CreateArrayStepper(node))
            yield return step;

        kind = endKind;
        currentValue = id;
        currentNode = node;
        yield return true;
        ResetFields();
    }

    /// <summary>
    /// Picks one form per node: an element node means an array, a resolver match means a nested
    /// node read from the stream, a readable primitive means one value, and anything else goes to
    /// the record stepper.
    /// </summary>
    IEnumerable<bool> CreateArrayStepper(ChainNode node)
    {
        if (node.GetElementNode() != null)
        {
            foreach (var step in CreateFieldStepper(node))
                yield return step;
        }
        else if (resolver.Match(node) == MatchResult.Matched)
        {
            var nested = ReadNextNode();

            kind = NodeKind.NestedStart;
            currentNode = nested;
            yield return true;
            kind = NodeKind.None;
            currentNode = null;

            foreach (var step in CreateArrayStepper(nested))
                yield return step;

            kind = NodeKind.NestedEnd;
            currentNode = nested;
            yield return true;
            kind = NodeKind.None;
            currentNode = null;
        }
        else if (ReadPrimitiveValue(node))
        {
            kind = NodeKind.Value;
            yield return true;
            ResetFields();
        }
        else
        {
            foreach (var step in CreateRecordStepper(node))
                yield return step;
        }
    }

    IEnumerable<bool> CreateRecordStepper(ChainNode node)
    {
        // If even the resolved node has no primitive to read, the data is rejected; the Value
        // token still reports the original node.
        var resolved = ResolveNode(node);
        if (!ReadPrimitiveValue(resolved))
            throw new InvalidDataException(StringTable2.GetString(1680949220));

        kind = NodeKind.Value;
        currentNode = node;
        yield return true;
        kind = NodeKind.None;
        currentNode = null;
    }

    IEnumerable<bool> CreateTableStepper()
    {
        // The table must open with the 16-bit value 1.
        if (reader.ReadUInt16() != 1)
            throw new InvalidDataException(StringTable2.GetString(1680949078));

        kind = NodeKind.TableStart;
        yield return true;
        kind = NodeKind.None;

        foreach (var node in pendingNodes)
        {
            foreach (var step in CreateMemberStepper(node))
                yield return step;
        }
        pendingNodes = null;

        kind = NodeKind.MembersEnd;
        yield return true;
        kind = NodeKind.None;

        // Ending right after the members is a normal finish, marked by finished.
        if (reader.IsEndOfData())
        {
            finished = true;
            yield return false;
            yield break;
        }

        // Each header is preceded by an end check, so a stream shorter than this count finishes
        // early instead of failing.
        short count = reader.ReadInt16();
        kind = NodeKind.Count;
        currentValue = count;
        yield return true;
        kind = NodeKind.None;
        currentValue = null;

        for (int i = 0; i < count; i++)
        {
            if (reader.IsEndOfData())
            {
                finished = true;
                yield return false;
                yield break;
            }

            foreach (var step in CreateHeaderStepper())
                yield return step;
        }

        if (reader.IsEndOfData())
        {
            finished = true;
            yield return false;
            yield break;
        }

        // Leftover data after all headers yields false without setting finished.
        yield return false;
    }

    IEnumerable<bool> CreateFieldStepper(ChainNode node)
    {
        // For example, 3 gives a start value of 3 and three element passes, while -1 gives a null
        // value and no elements.
        int count = reader.ReadInt32();

        currentValue = null;
        kind = NodeKind.ArrayStart;
        currentNode = node;
        if (count != -1)
            currentValue = count;
        // ResetFields follows the start token, so the value is kept here and restored on ArrayEnd.
        var savedValue = currentValue;
        yield return true;
        ResetFields();

        if (count > 0)
        {
            var element = node.GetElementNode();
            for (int i = 0; i < count; i++)
            {
                foreach (var step in CreateArrayStepper(element))
                    yield return step;
            }
        }

        kind = NodeKind.ArrayEnd;
        currentNode = node;
        currentValue = savedValue;
        yield return true;
        ResetFields();
    }

    IEnumerable<bool> CreateMemberStepper(ChainNode node)
    {
        kind = NodeKind.MemberStart;
        yield return true;
        kind = NodeKind.None;

        foreach (var step in CreateArrayStepper(node))
            yield return step;

        kind = NodeKind.MemberEnd;
        yield return true;
        kind = NodeKind.None;
    }
}
