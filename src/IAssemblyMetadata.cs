using System.Collections.Generic;
using System.Reflection;

internal interface IAssemblyMetadata : IPackageInfo, IProductInfo, IAnnotated
{
	ObfuscateAssemblyAttribute GetAssemblyAttribute();

	IEnumerable<ggt> GetResources();
}
