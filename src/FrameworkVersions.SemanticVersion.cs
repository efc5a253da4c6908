using System.Diagnostics.CodeAnalysis;
using Talrono.FX.Versioning;

static partial class FrameworkVersions
{
	/// <summary>
	/// Null passes through as null; otherwise the semantic version's own text, as
	/// <see cref="FormatVersion"/> does for a <see cref="System.Version"/>.
	/// </summary>
	[return: NotNullIfNotNull("version")]
	public static string? FormatSemanticVersion(SemanticVersion? version)
	{
		if (version == null)
			return null;
		return version.ToString();
	}
}
