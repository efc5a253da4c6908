using System.Collections.Generic;
using System.Reflection;

internal interface IPackageInfo : IProductInfo, IAnnotated
{
	/// <summary>
	/// The int? is null when no number goes with the attribute.
	/// </summary>
	IEnumerable<(ObfuscationAttribute, int?)> Attributes2
	{
		get;
	}

	bool IsSealed();

	void SetSealed(bool value);

	bool IsLocked();
}
