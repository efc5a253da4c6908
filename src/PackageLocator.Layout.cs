// The rest of PackageLocator (src/PackageLocator.cs): where a package keeps its
// product versions, baseDirectory/shared/Evsatia.NET.App/<semantic version>.
static partial class PackageLocator
{
	const string Purpose = "shared";

	const string SubVersionsDirectory = "Evsatia.NET.App";
}
