/// <summary>
/// The kinds of a versioned component: U0 the main one, U1–U6 the others. The order counts:
/// kinds from <see cref="Secondary"/> on are the supported ones (RuntimeInstallation.IsSupportedKind).
/// </summary>
enum ExecutionState
{
	U0,
	U1,
	U2,
	U3,
	U4,
	U5,
	U6,

	Primary = U0,
	Tertiary = U1,
	Secondary = U2,
	Quaternary = U3,
	Extended = U5,
	ExtendedSecondary = U6
}
