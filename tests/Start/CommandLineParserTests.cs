using System.Linq;
using Xunit;

public class CommandLineParserTests
{
	// -a and -b take nothing, -n/--number one value; -v/--verbose and --version take nothing.
	static TreeNode7 Options()
	{
		var options = new TreeNode7();
		options.Add(new NameFilter2(new OptionTraits(0, 0), "a"));
		options.Add(new NameFilter2(new OptionTraits(0, 0), "b"));
		options.Add(new NameFilter2(new OptionTraits(1, 1), "n", "number"));
		options.Add(new NameFilter2(new OptionTraits(0, 0), "v", "verbose"));
		options.Add(new NameFilter2(new OptionTraits(0, 0), null, "version"));
		return options;
	}

	// Each parsed element as NAME=VALUES, a positional one as =VALUE.
	static string Parse(MatchOptions2 options, bool strict, params string[] args)
	{
		var parser = new CommandLineParser { Resolver = Options() };
		parser.SetOptions(options);
		parser.SetStrict(strict);
		return string.Join(" ", parser.Parse(args).Items.Select(i => i.Pattern + "=" + string.Join(",", i.GetIncludes())));
	}

	static string Parse(params string[] args) => Parse(0, false, args);

	[Fact]
	public void BundledShortOptionsStopAtTheFirstThatTakesAValue()
	{
		Assert.Equal("a= b=", Parse("-ab"));
		Assert.Equal("a= number=5", Parse("-an5"));
		Assert.Equal("a= number=5", Parse("-an", "5"));
		Assert.Equal("number=ab", Parse("-nab"));
		Assert.Throws<CommandLineException>(() => Parse("-a5"));
		// Without bundling the letters after the first are its value, which -a cannot take.
		Assert.Throws<CommandLineException>(() => Parse(MatchOptions2.ShortOption | MatchOptions2.ShortOptionDash | MatchOptions2.ShortOptionValueAttached, false, "-ab"));
	}

	[Fact]
	public void ALongOptionTakesItsValueAfterAnEqualsSignOrAsTheNextToken()
	{
		Assert.Equal("number=5 verbose=", Parse("--number=5", "--verbose"));
		Assert.Equal("number=5 =x", Parse("--number", "5", "x"));
		Assert.Equal("number=a=b", Parse("--number=a=b"));
		Assert.Throws<CommandLineException>(() => Parse("--number=", "5"));
		Assert.Throws<CommandLineException>(() => Parse("--number"));
		Assert.Throws<CommandLineException>(() => Parse("--verbose=1"));
		// A single-dash long option is read as one only when its name is known.
		var singleDash = MatchOptions2.LongOption | MatchOptions2.LongOptionValueEquals | MatchOptions2.ShortOption | MatchOptions2.ShortOptionDash | MatchOptions2.ShortOptionValueAttached | MatchOptions2.ShortOptionBundling | MatchOptions2.OptionAbbreviation | MatchOptions2.SingleDashLongOption;
		Assert.Equal("number=5", Parse(singleDash, false, "-number=5"));
		Assert.Equal("verbose= a=", Parse(singleDash, false, "-va"));
		Assert.Equal("number==5", Parse(singleDash, false, "-n=5"));
	}

	[Fact]
	public void AnAbbreviationMustStartOneLongNameOnlyOrBeExact()
	{
		Assert.Equal("verbose= number=1", Parse("--verb", "--num", "1"));
		Assert.Equal("version=", Parse("--version"));
		Assert.Equal("verbose=", Parse("-v"));
		Assert.Throws<CommandLineException>(() => Parse("--ver"));
		// A single letter after two dashes that is a short option is refused as ambiguous.
		Assert.Throws<CommandLineException>(() => Parse("--a"));
		var exactOnly = MatchOptions2.LongOption | MatchOptions2.LongOptionValueEquals | MatchOptions2.ShortOption | MatchOptions2.ShortOptionDash | MatchOptions2.ShortOptionValueAttached;
		Assert.Throws<CommandLineException>(() => Parse(exactOnly, false, "--verb"));
	}

	[Fact]
	public void InStrictModeAnUnknownOptionIsKeptUnresolved()
	{
		Assert.Throws<CommandLineException>(() => Parse("--other", "-a"));
		Assert.Equal("other= a=", Parse(0, true, "--other", "-a"));
		// An unknown option is still refused a value it cannot take under its own name.
		Assert.Throws<CommandLineException>(() => Parse(0, true, "--verbose=1"));
	}

	[Fact]
	public void PositionalElementsTakeTheirNamesInOrderAndTwoDashesEndTheOptions()
	{
		var parser = new CommandLineParser { Resolver = Options(), PositionalNames = new PositionalNames("input", "output") };
		var result = parser.Parse(new[] { "in", "-a", "--", "-v" });
		Assert.Equal("input=in a= output=-v", string.Join(" ", result.Items.Select(i => i.Pattern + "=" + string.Join(",", i.GetIncludes()))));
		Assert.Throws<CommandLineException>(() => parser.Parse(new[] { "1", "2", "3" }));
	}

	[Fact]
	public void AnOptionSetWithoutAWayToGiveValuesIsRefused()
	{
		var parser = new CommandLineParser { Resolver = Options() };
		Assert.Throws<CommandLineException>(() => parser.SetOptions(MatchOptions2.LongOption));
		Assert.Throws<CommandLineException>(() => parser.SetOptions(MatchOptions2.ShortOption | MatchOptions2.ShortOptionValueAttached));
	}
}
