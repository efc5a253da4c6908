/// <summary>
/// The metadata tables and heaps that handles point into, by number.
/// </summary>
internal enum AttributeTarget : byte
{
    Module = 0x00,
    TypeRef = 0x01,
    TypeDef = 0x02,
    Field = 0x04,
    Method = 0x06,
    Param = 0x08,
    InterfaceImpl = 0x09,
    MemberRef = 0x0A,
    Event = 0x14,
    Property = 0x17,
    TypeSpec = 0x1B,
    Assembly = 0x20,
    AssemblyRef = 0x23
}
