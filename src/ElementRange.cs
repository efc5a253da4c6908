[MarkerAttribute]
internal partial struct ElementRange : System.Collections.Generic.IReadOnlyCollection<Address>, System.Collections.Generic.IEnumerable<Address>, System.Collections.IEnumerable
{
	public partial struct ElementRangeEnumerator : System.Collections.Generic.IEnumerator<Address>, System.Collections.IEnumerator, System.IDisposable
	{
		public Address Current
		{
			get
			{
				// Only when source.ukr() is false is Current built from the index itself;
				// otherwise azzj() supplies it.
				if (!source.ukr())
				{
					// The mask keeps the low 24 bits, so index 5 gives afmi(5) and the end marker
					// 16777216 gives afmi(0).
					return Address.afmi((int)(index & 16777215));
				}
				return azzj();
			}
		}

		internal ElementRangeEnumerator(AssemblyReader script, int number, int to)
		{
			source = script;
			// Starts one below the first element so the first MoveNext lands exactly on number.
			index = number - 1;
			last = to;
		}

		public bool MoveNext()
		{
			if (index >= last)
			{
				// Past the end, index becomes 2^24.
				index = 16777216;
				return false;
			}
			index++;
			return true;
		}
	}

	public int Count
	{
		get
		{
			// Both bounds are inclusive: start 1, end 4 gives 4.
			return endIndex - startIndex + 1;
		}
	}

	internal ElementRange(AssemblyReader script)
	{
		source = script;
		startIndex = 1;
		endIndex = script.uiq.aaod;
	}

	internal ElementRange(AssemblyReader script, TypeHandle version)
	{
		source = script;
		// ukr writes both bounds of the range for version.
		script.ukr(version, out startIndex, out endIndex);
	}

	public ElementRangeEnumerator GetElementEnumerator()
	{
		return new ElementRangeEnumerator(source, startIndex, endIndex);
	}

	[FlagAttribute((byte)1)]
	System.Collections.Generic.IEnumerator<Address> System.Collections.Generic.IEnumerable<Address>.GetEnumerator()
	{
		// Returning the struct enumerator through the interface boxes it.
		return GetElementEnumerator();
	}

	[FlagAttribute((byte)1)]
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetElementEnumerator();
	}
}
