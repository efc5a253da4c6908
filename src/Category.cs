/// <summary>
/// The flags of a GenericParam row: variance and constraints.
/// </summary>
[System.Flags]
enum Category : ushort
{
    None = 0,
    Covariant = 0x01,
    Contravariant = 0x02,
    ReferenceTypeConstraint = 0x04,
    NotNullableValueTypeConstraint = 0x08,
    DefaultConstructorConstraint = 0x10
}
