/// <summary>
/// The security action of a DeclSecurity row.
/// </summary>
enum Counter2 : ushort
{
    None = 0,
    Request = 1,
    Demand = 2,
    Assert = 3,
    Deny = 4,
    PermitOnly = 5,
    LinkDemand = 6,
    InheritanceDemand = 7,
    RequestMinimum = 8,
    RequestOptional = 9,
    RequestRefuse = 10,
    PrejitGrant = 11,
    PrejitDeny = 12,
    NonCasDemand = 13,
    NonCasLinkDemand = 14,
    NonCasInheritance = 15
}
