using System.Collections.Generic;

// The rest of FileSearch.SuffixSet (src/FileSearch.Enumeration.cs): the suffixes it appends.
static partial class FileSearch
{
	sealed partial class SuffixSet
	{
		/// <summary>
		/// The executable suffixes of the search, e.g. ".EXE" and ".CMD", in the order they are tried.
		/// </summary>
		public SuffixSet(IEnumerable<string> suffixes)
		{
			this.suffixes = suffixes;
		}

		readonly IEnumerable<string> suffixes;
	}
}
