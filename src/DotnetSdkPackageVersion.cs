/*
 * Three small entry types that store constructor arguments or pass them to their bases, each
 * adding one fixed detail: a rank limit, an inclusive lower version bound or a normalized
 * directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Talrono.FX.Math.Intervals;

internal sealed class FilterEntry : FilterBase
{
	private readonly EventDef eventDefinition;

	public FilterEntry(string name, EventDef eventDefinition)
		: base(name, ArrayRankLimits.Create(ElementKind.R4, 0))
	{
		this.eventDefinition = eventDefinition;
	}
}
internal sealed class VersionRangeEntry : VersionRangeBase
{
	/// <summary>
	/// Every instance gets the same range, inclusive from GetVersion14 with a null upper bound,
	/// whatever arguments are passed.
	/// </summary>
	public VersionRangeEntry(Version version, string name, Version targetVersion, IEnumerable<string> aliases)
		: base(version, name, targetVersion, aliases, ValueInterval.Inclusive<Version>(KnownVersions.GetVersion14(), null))
	{
	}
}
internal sealed class VersionedEntry : VersionEntryBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly NormalizedDirectory directory;

	/// <summary>
	/// The name passed to the base is the string-table entry GetSurrogateInstallation uses as a
	/// runtime id; path is wrapped in NormalizedDirectory.
	/// </summary>
	public VersionedEntry(string path, Version version, Version targetVersion)
		: base(version, StringTable2.Decrypt(1680955673), targetVersion)
	{
		directory = new NormalizedDirectory(path);
	}
}
