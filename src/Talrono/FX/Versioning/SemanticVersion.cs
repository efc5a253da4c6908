using System;
using System.Globalization;

namespace Talrono.FX.Versioning
{
	/// <summary>
	/// A version of the form major.minor.patch[-prerelease][+build]. Order follows the semantic
	/// versioning rules: a prerelease sorts before its release; build metadata is ignored.
	/// </summary>
	public sealed class SemanticVersion : IComparable<SemanticVersion>, IComparable, IEquatable<SemanticVersion>
	{
		public SemanticVersion(int major, int minor, int patch, string? prerelease = null, string? build = null)
		{
			Major = major;
			Minor = minor;
			Patch = patch;
			Prerelease = prerelease;
			Build = build;
		}

		public int Major { get; }

		public int Minor { get; }

		public int Patch { get; }

		/// <summary>
		/// Null for a release.
		/// </summary>
		public string? Prerelease { get; }

		public string? Build { get; }

		/// <summary>
		/// Gives null for text that is no semantic version.
		/// </summary>
		public static SemanticVersion? TryParse(string? s)
		{
			if (string.IsNullOrEmpty(s))
				return null;

			string? build = null;
			int plus = s!.IndexOf('+');
			if (plus >= 0)
			{
				build = s.Substring(plus + 1);
				s = s.Substring(0, plus);
				if (build.Length == 0)
					return null;
			}

			string? prerelease = null;
			int dash = s.IndexOf('-');
			if (dash >= 0)
			{
				prerelease = s.Substring(dash + 1);
				s = s.Substring(0, dash);
				if (prerelease.Length == 0)
					return null;
			}

			var parts = s.Split('.');
			if (parts.Length != 3)
				return null;

			var numbers = new int[3];
			for (int i = 0; i < 3; i++)
			{
				if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
					return null;
			}

			return new SemanticVersion(numbers[0], numbers[1], numbers[2], prerelease, build);
		}

		public int CompareTo(SemanticVersion? other)
		{
			if (other is null)
				return 1;

			int c = Major.CompareTo(other.Major);
			if (c == 0)
				c = Minor.CompareTo(other.Minor);
			if (c == 0)
				c = Patch.CompareTo(other.Patch);
			if (c != 0)
				return c;

			if (Prerelease == null)
				return other.Prerelease == null ? 0 : 1;
			if (other.Prerelease == null)
				return -1;
			return ComparePrerelease(Prerelease, other.Prerelease);
		}

		static int ComparePrerelease(string a, string b)
		{
			var x = a.Split('.');
			var y = b.Split('.');
			for (int i = 0; i < x.Length && i < y.Length; i++)
			{
				bool xNumeric = int.TryParse(x[i], NumberStyles.None, CultureInfo.InvariantCulture, out var xn);
				bool yNumeric = int.TryParse(y[i], NumberStyles.None, CultureInfo.InvariantCulture, out var yn);
				int c =
					xNumeric && yNumeric ? xn.CompareTo(yn) :
					xNumeric ? -1 :
					yNumeric ? 1 :
					string.CompareOrdinal(x[i], y[i]);
				if (c != 0)
					return c;
			}
			return x.Length.CompareTo(y.Length);
		}

		int IComparable.CompareTo(object? obj) => CompareTo(obj as SemanticVersion);

		public bool Equals(SemanticVersion? other) => CompareTo(other) == 0;

		public override bool Equals(object? obj) => Equals(obj as SemanticVersion);

		public override int GetHashCode() => (Major, Minor, Patch, Prerelease).GetHashCode();

		public static explicit operator Version(SemanticVersion version) => new(version.Major, version.Minor, version.Patch);

		public override string ToString() =>
			FormattableString.Invariant($"{Major}.{Minor}.{Patch}") +
			(Prerelease != null ? "-" + Prerelease : string.Empty) +
			(Build != null ? "+" + Build : string.Empty);
	}
}
