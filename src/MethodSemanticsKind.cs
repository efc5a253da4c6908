/// <summary>
/// The part a method plays for a property or an event (a MethodSemantics row).
/// </summary>
[System.Flags]
enum MethodSemanticsKind : ushort
{
    Setter = 0x01,
    Getter = 0x02,
    Other = 0x04,
    AddOn = 0x08,
    RemoveOn = 0x10,
    Fire = 0x20
}
