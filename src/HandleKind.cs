/// <summary>
/// The metadata table that a <see cref="PackedHandle"/> points into, by its table number.
/// </summary>
internal enum HandleKind : byte
{
    Module = 0x00,
    TypeRef = 0x01,
    TypeDef = 0x02,
    Field = 0x04,
    MethodDef = 0x06,
    Param = 0x08,
    MemberRef = 0x0A,
    Event = 0x14,
    Property = 0x17,
    ModuleRef = 0x1A,
    TypeSpec = 0x1B,
    AssemblyRef = 0x23,
    File = 0x26,
    ExportedType = 0x27,
    GenericParam = 0x2A,
    Document = 0x30
}
