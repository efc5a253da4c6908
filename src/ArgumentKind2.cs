/// <summary>
/// A core type that an <see cref="IAssemblyResolver2"/> resolves in its primary assembly (only the
/// kinds that the built files ask for are named).
/// </summary>
internal enum ArgumentKind2
{
    Object,
    ValueType,
    Enum,
    SByte,
    Byte,
    Int16,
    UInt16,
    Int32,
    UInt32,
    Int64,
    UInt64,
    UIntPtr,
}
