/// <summary>
/// Validation outcome; a default-initialized value reads as Unvalidated, then valid or one specific
/// failure.
/// </summary>
internal enum ValidationStatus
{
	Unvalidated,
	Unauthenticated,
	Valid,
	Expired,
	InvalidComputer,
	InvalidProduct,
	InvalidKey,
	InvalidSignature
}
