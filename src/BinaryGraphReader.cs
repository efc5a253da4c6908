/*
 * Reads a serialized object graph node by node from a DataReader, resolving element and value
 * types through a SingletonBase extent. Callers construct the reader, call Initialize while it is
 * still idle, then call MoveNextNode repeatedly; each call advances a lazily created enumerator,
 * and the current kind, value and node are exposed through GetKind, Value and CurrentNode. A
 * ReaderState field tracks the lifecycle from Idle through InProgress to Finished, Faulted or
 * Closed. The reading options decide whether type names are resolved and whether resolution
 * failures fall back instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Talrono.FX;

#nullable enable

sealed partial class BinaryGraphReader : IDisposable
{
    readonly DataReader _reader;
    /// <summary>
    /// When set, Close also closes the wrapped DataReader; otherwise the caller keeps ownership of
    /// it. Defaults to false when no options are given.
    /// </summary>
    readonly bool _strictReaderCall;
    /// <summary>
    /// Enables resolving Type values to nodes in ReadValue instead of keeping the raw type name.
    /// </summary>
    readonly bool _paranoidReading;
    /// <summary>
    /// Lets type-resolution failures fall back to the Int32 type or the raw name instead of
    /// propagating, except for control-flow exceptions.
    /// </summary>
    readonly bool _paranoidObjectMaterialization;

    /// <summary>
    /// Set by Initialize, required by CheckState before reading starts, and cleared on Close.
    /// </summary>
    SingletonBase? _extent;
    IEnumerable<ChainNode>? _tableReaders;

    bool _isCurrentPresent;
    ReaderState _state;
    NodeKind _content;
    object? _value;
    ChainNode? _token;

    /// <summary>
    /// Created on the first Read and disposed whenever the reader finishes, faults or closes.
    /// </summary>
    IEnumerator<bool>? _enumerator;

    /// <summary>
    /// The option values are copied into fields here, so later changes to the options object do not
    /// affect this reader.
    /// </summary>
    public BinaryGraphReader(DataReader reader, ModuleReadingOptions? options = null)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        if (options is not null)
        {
            _strictReaderCall = options.StrictReaderCall;
            _paranoidReading = options.ParanoidReading;
            _paranoidObjectMaterialization = options.ParanoidObjectMaterialization;
        }

        _reader = reader;
    }

    /// <summary>
    /// Only allowed while Idle; CheckState promotes the state to InProgress on the first read,
    /// after which a second call throws.
    /// </summary>
    public void Initialize(SingletonBase extent, IEnumerable<ChainNode> tableReaders)
    {
        if (_state is not ReaderState.Idle)
            throw new InvalidOperationException(SR.ModuleReaderInvalidRequestStateError);

        if (extent is null)
            throw new ArgumentNullException(nameof(extent));

        if (tableReaders is null)
            throw new ArgumentNullException(nameof(tableReaders));

        _extent = extent;
        _tableReaders = tableReaders;
    }

    public void Dispose()
    {
        Dispose(true);
    }

    void Dispose(bool disposing)
    {
        if (disposing)
        {
            Close();
        }
    }

    /// <summary>
    /// A second call returns immediately. Once the state is Closed, Read returns false because the
    /// state is neither Idle nor InProgress, so MoveNextNode just reports no node.
    /// </summary>
    public void Close()
    {
        if (_state is ReaderState.Closed)
            return;

        if (_strictReaderCall)
            _reader.Close();

        ResetEnumerator();

        ResetCurrent();

        _tableReaders = null;

        _extent = null;

        _state = ReaderState.Closed;
    }

    public bool IsFinished()
    {
        return _isCurrentPresent;
    }

    public ReaderState GetState()
    {
        return _state;
    }

    public NodeKind GetKind()
    {
        return _content;
    }

    public object? Value
    {
        get => _value;
    }

    public ChainNode? CurrentNode
    {
        get => _token;
    }

    void ResetCurrent()
    {
        _content = NodeKind.None;
        _value = null;
        _token = null;
    }

    /// <summary>
    /// Runs on the first read rather than in Initialize. It turns Idle into InProgress only when
    /// both inputs are set, and does nothing in any other state.
    /// </summary>
    void CheckState()
    {
        if (_state is ReaderState.Idle)
        {
            if (_extent is null)
                throw new InvalidOperationException(SR.ModuleReaderInternalConsistencyError2);

            if (_tableReaders is null)
                throw new InvalidOperationException(SR.ModuleReaderInternalConsistencyError1);

            _state = ReaderState.InProgress;
        }
    }

    /// <summary>
    /// Returns true while the enumeration yields true. Any exception disposes the enumerator and
    /// marks the reader Faulted before rethrowing, so later calls just return false. On a normal
    /// stop, the current kind, value and node are cleared before returning false.
    /// </summary>
    public bool MoveNextNode()
    {
        try
        {
            if (Read())
            {
                return true;
            }
        }
        catch
        {
            ResetEnumerator();
            _state = ReaderState.Faulted;
            throw;
        }

        // Only an in-progress reader whose current-present flag is set moves to Finished here;
        // otherwise the state stays as it is.
        if (_isCurrentPresent && _state is ReaderState.InProgress)
        {
            ResetEnumerator();
            _state = ReaderState.Finished;
        }

        ResetCurrent();

        return false;
    }

    void ResetEnumerator()
    {
        _enumerator?.Dispose();
        _enumerator = null;
    }

    /// <summary>
    /// The enumerator is built once from EnumerateInternal and kept across calls. Each call
    /// advances it by one step, and either the end of the sequence or a yielded false ends reading
    /// for this call.
    /// </summary>
    bool Read()
    {
        CheckState();

        if (_state is not ReaderState.InProgress)
            return false;

        var enumerator = _enumerator;
        if (enumerator is null)
        {
            enumerator = _enumerator = EnumerateInternal().GetEnumerator();
        }

        if (!enumerator.MoveNext())
            return false;

        var result = enumerator.Current;
        if (!result)
            return false;

        return true;
    }

    ChainNode GetEnumUnderlyingType(ChainNode enumType)
    {
        // Certain type names are mapped straight to Int32 without querying the node itself.
        var knownType = GetKnownEnumUnderlyingType(enumType);
        if (knownType != null)
            return knownType;

        // With paranoid materialization, the filter also catches the InvalidDataException thrown
        // for a null result, so both a missing and a failing lookup fall back to Int32.
        try
        {
            return enumType.GetEnumUnderlyingType() ?? throw new InvalidDataException(StringTable2.GetString(1680948746));
        }
        catch (Exception ex) when (_paranoidObjectMaterialization && !ex.IsControlFlowException())
        {
            return _extent!.GetInt32Type();
        }
    }

    ChainNode? GetKnownEnumUnderlyingType(ChainNode enumType)
    {
        string name = enumType.Name;
        if (StringTable2.GetString(1680948768).Equals(name, StringComparison.Ordinal) ||
            StringTable2.GetString(1680947637).Equals(name, StringComparison.Ordinal) ||
            StringTable2.GetString(1680947465).Equals(name, StringComparison.Ordinal))
        {
            return _extent!.GetInt32Type();
        }

        return null;
    }

    /// <summary>
    /// Decodes one object-code byte. SZArray recurses for the element type, so the bytes SZArray,
    /// SZArray, Int32 produce an int[][] node. Enum reads a serialized type name and resolves it,
    /// throwing on failure, and yields null when that name is null or empty.
    /// </summary>
    ChainNode? ReadElementType()
    {
        var code = (ObjectCode)_reader.ReadByte();
        ChainNode? type;
        switch (code)
        {
            case ObjectCode.Object:
                type = _extent!.GetObjectType();
                break;
            case ObjectCode.SZArray:
                type = ReadElementType()!.MakeArrayType();
                break;
            case ObjectCode.Enum:
                type = ReadType(true);
                break;
            case ObjectCode.Type:
                type = _extent!.GetTypeType();
                break;
            case ObjectCode.Boolean:
                type = _extent!.GetBooleanType();
                break;
            case ObjectCode.Char:
                type = _extent!.GetCharType();
                break;
            case ObjectCode.SByte:
                type = _extent!.GetSByteType();
                break;
            case ObjectCode.Byte:
                type = _extent!.GetByteType();
                break;
            case ObjectCode.Int16:
                type = _extent!.GetInt16Type();
                break;
            case ObjectCode.UInt16:
                type = _extent!.GetUInt16Type();
                break;
            case ObjectCode.Int32:
                type = _extent!.GetInt32Type();
                break;
            case ObjectCode.UInt32:
                type = _extent!.GetUInt32Type();
                break;
            case ObjectCode.Int64:
                type = _extent!.GetInt64Type();
                break;
            case ObjectCode.UInt64:
                type = _extent!.GetUInt64Type();
                break;
            case ObjectCode.Single:
                type = _extent!.GetSingleType();
                break;
            case ObjectCode.Double:
                type = _extent!.GetDoubleType();
                break;
            case ObjectCode.String:
                type = _extent!.GetStringType();
                break;
            default:
                // Unknown codes report the byte as two lowercase hex digits; for example, 0x2A is
                // shown as 2a.
                throw new BadImageFormatException(string.Format(SR.BadImageFormatErrorWithArgument, ((byte)code).ToString("x2")));
        }

        return type;
    }

    ChainNode? ReadType(bool throwOnError)
    {
        return ResolveType(_reader.ReadSerializedString(), throwOnError);
    }

    /// <summary>
    /// Null or empty names yield null without consulting the extent, even when throwOnError is
    /// true.
    /// </summary>
    ChainNode? ResolveType(string? name, bool throwOnError)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        return _extent!.Resolve(name, throwOnError);
    }

    /// <summary>
    /// Reads one primitive of the given type into _value and reports whether the type was handled;
    /// unsupported kinds return false without consuming any input.
    /// </summary>
    bool ReadValue(ChainNode type)
    {
        var kind = _extent!.Resolve(type);
        switch (kind)
        {
            case MatchResult.Boolean:
                _value = _reader.ReadBoolean();
                return true;
            case MatchResult.Char:
                // Char is stored as a 16-bit code unit, so it is read as UInt16 and cast.
                _value = (char)_reader.ReadUInt16();
                return true;
            case MatchResult.SByte:
                _value = _reader.ReadSByte();
                return true;
            case MatchResult.Byte:
                _value = _reader.ReadByte();
                return true;
            case MatchResult.Int16:
                _value = _reader.ReadInt16();
                return true;
            case MatchResult.UInt16:
                _value = _reader.ReadUInt16();
                return true;
            case MatchResult.Int32:
                _value = _reader.ReadInt32();
                return true;
            case MatchResult.UInt32:
                _value = _reader.ReadUInt32();
                return true;
            case MatchResult.Int64:
                _value = _reader.ReadInt64();
                return true;
            case MatchResult.UInt64:
                _value = _reader.ReadUInt64();
                return true;
            case MatchResult.Single:
                _value = _reader.ReadSingle();
                return true;
            case MatchResult.Double:
                _value = _reader.ReadDouble();
                return true;
            case MatchResult.String:
                _value = _reader.ReadSerializedString();
                // Only the String and Type cases record the type node as the current node; the
                // primitive cases leave it unchanged.
                _token = type;
                return true;
            case MatchResult.Type:
                string? typeName = _reader.ReadSerializedString();
                // Without paranoid reading, the value is the raw name string. With it, a null or
                // empty name resolves to null, and a failing resolution falls back to the raw name
                // only under paranoid materialization; otherwise the exception propagates.
                if (_paranoidReading)
                {
                    try
                    {
                        _value = ResolveType(typeName, false);
                    }
                    catch (Exception ex) when (_paranoidObjectMaterialization && !ex.IsControlFlowException())
                    {
                        _value = typeName;
                    }
                }
                else
                {
                    _value = typeName;
                }
                _token = type;
                return true;
            default:
                return false;
        }
    }
}
