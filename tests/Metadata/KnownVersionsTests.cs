using System;
using System.Linq;
using Talrono.FX.Math.Intervals;
using Xunit;

public class KnownVersionsTests
{
	[Fact]
	public void VersionsFromThePreferredOneGoUpThenTheOlderOnesGoDown()
	{
		var versions = KnownVersions.EnumerateVersions(new Version(14, 0, 25420), new Version(11, 0)).Select(v => v.ToString(2));
		Assert.Equal(new[] { "14.0", "15.0", "16.0", "17.0", "12.0", "11.0" }, versions);

		Assert.Equal(new[] { "17.0", "16.0", "15.0" }, KnownVersions.EnumerateVersions(null, new Version(15, 0)).Select(v => v.ToString(2)));
	}

	[Fact]
	public void AnInclusiveUpperBoundIsWidenedToEveryBuildUnderIt()
	{
		var from = new Version(10, 0);
		Assert.Equal("[10.0, 17.0)", KnownVersions.ExtendUpperBound(ValueInterval.Inclusive(from, new Version(16, 0))).ToString());
		Assert.Equal("[10.0, 16.6)", KnownVersions.ExtendUpperBound(ValueInterval.Inclusive(from, new Version(16, 5))).ToString());
		Assert.Equal("[10.0, 12.0.4)", KnownVersions.ExtendUpperBound(ValueInterval.Inclusive(from, new Version(12, 0, 3))).ToString());
		Assert.Equal("[10.0, ∞)", KnownVersions.ExtendUpperBound(ValueInterval.Inclusive(from, null)).ToString());
		Assert.Equal(2019, KnownVersions.ToYear(new Version(16, 11)));
	}
}
