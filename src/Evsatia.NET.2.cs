/// <summary>
/// Supplies reflection-style building blocks for reading metadata: a 1-based GUID lookup over a
/// byte payload, a record ordered by its primary key, a base-85 text decoder, array-type and
/// synthetic array-constructor proxies, a list struct that avoids allocating for one element, an
/// override matcher over declared methods, and a factory that builds the type and member proxies.
/// ReflectionTypeFactory is where callers get proxies: CreateArrayType hands out GrowingType, and
/// CreateMethodBase chooses between a constructor wrapper and a method copy. The only shared
/// mutable state is Layout's concurrent GUID cache, which any thread may fill.
/// </summary>
internal sealed class Layout : ProtocolFrame
{
	/// <summary>
	/// Decoded GUIDs keyed by their 1-based index, so each 16-byte slice is turned into a Guid
	/// once; concurrent access lets several readers use the indexer together.
	/// </summary>
	private readonly System.Collections.Concurrent.ConcurrentDictionary<uint, System.Guid> guidCache;

	public Layout(SceneNode2 owner)
		: base(owner, StringTable4.airm(-662263790))
	{
		guidCache = new System.Collections.Concurrent.ConcurrentDictionary<uint, System.Guid>();
	}

	/// <summary>
	/// Indexes are 1-based over consecutive 16-byte entries; index 0 means "no GUID" and returns
	/// Guid.Empty without touching the payload.
	/// </summary>
	public System.Guid this[uint index]
	{
		get
		{
			if (index == 0)
			{
				return System.Guid.Empty;
			}
			if (guidCache.TryGetValue(index, out System.Guid byValue))
			{
				return byValue;
			}
			// Byte offset of the entry: index 3 gives (3 - 1) * 16 = 32, so bytes 32 to 47 are
			// read.
			int num = ((int)index - 1) * 16;
			// Entry 3 needs a payload of at least 48 bytes; anything shorter throws rather than
			// reading a partial GUID.
			if (num + 16 > GetPayload().Length)
			{
				throw new System.IndexOutOfRangeException();
			}
			byte[] array = null;
			while (true)
			{
				// A payload of exactly 16 bytes can only hold entry 1 (the length check above
				// rejects the rest), so it is used as is, without copying a slice.
				if (GetPayload().Length == 16)
				{
					array = GetPayload();
					break;
				}
				array = new byte[16];
				System.Buffer.BlockCopy(GetPayload(), num, array, 0, 16);
				break;
			}
			byValue = new System.Guid(array);
			// TryAdd leaves an entry another thread cached first; both threads decoded the same
			// bytes, so either value is equal.
			guidCache.TryAdd(index, byValue);
			return byValue;
		}
	}

	public override void Process(IDeclVisitor visitor)
	{
		visitor.__nbf23465649715207ff1e3cfa(this);
	}
}

internal sealed class AssemblyRefRecord : ElementBase, IBinder, System.IComparable<AssemblyRefRecord>
{
	private uint primaryKey;

	private uint secondaryKey;

	public uint PrimaryKey()
	{
		return primaryKey;
	}

	public void PrimaryKey(uint value)
	{
		primaryKey = value;
	}

	public uint SecondaryKey()
	{
		return secondaryKey;
	}

	public void SecondaryKey(uint value)
	{
		secondaryKey = value;
	}

	public void Accept(IStatementVisitorHost visitor)
	{
		visitor.__n78e0ef1140a54eceaeda34d7(this);
	}

	/// <summary>
	/// Ordering uses only PrimaryKey; two records with the same primary key compare as equal
	/// whatever their SecondaryKey is.
	/// </summary>
	public int CompareTo(AssemblyRefRecord other)
	{
		if (other == null)
		{
			throw new System.ArgumentNullException(StringTable4.airm(-661690823));
		}
		return PrimaryKey().CompareTo(other.PrimaryKey());
	}
}

internal static class Ascii85Codec3
{
	/// <summary>
	/// Per-position multipliers: the digit at group position k contributes digitWeights[k] times
	/// its value (character minus 33).
	/// </summary>
	private static readonly uint[] digitWeights;

	/// <summary>
	/// Digits run from '!' (0) to 'u' (84); every five digits form one 32-bit group written as four
	/// bytes, and 'z' stands for a whole zero group.
	/// </summary>
	public static byte[] Decode85(string encoded)
	{
		if (encoded == null)
		{
			throw new System.Exception();
		}
		// Initial capacity estimates four output bytes per five input characters.
		System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(encoded.Length * 4 / 5);
		try
		{
			int num = 0;
			uint num3 = default(uint);
			string text = encoded;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				switch (c)
				{
				case 'z':
					// 'z' is accepted only between groups; inside a group it breaks out of the
					// switch and, being above 'u', fails the range check and throws.
					if (num != 0)
					{
						break;
					}
					WriteGroup(memoryStream, num3, 0);
					continue;
				}
				if (c < '!' || c > 'u')
				{
					throw new System.Exception();
				}
				// checked arithmetic makes a group whose value exceeds uint.MaxValue throw
				// OverflowException instead of wrapping.
				num3 = checked(num3 + (uint)((long)(ulong)digitWeights[num] * ((long)c - 33L)));
				num++;
				if (num == 5)
				{
					WriteGroup(memoryStream, num3, 0);
					num = 0;
					num3 = 0u;
				}
			}
			// A single leftover digit cannot encode even one byte, so the input is rejected.
			if (num == 1)
			{
				throw new System.Exception();
			}
			if (num > 1)
			{
				// Missing positions are filled with the top digit 84; with 3 digits left, two are
				// padded and WriteGroup drops 5 - 3 = 2 bytes, yielding 2 output bytes.
				for (int j = num; j < 5; j++)
				{
					num3 = checked(num3 + digitWeights[j] * 84);
				}
				WriteGroup(memoryStream, num3, 5 - num);
			}
			return memoryStream.ToArray();
		}
		finally
		{
			((System.IDisposable)memoryStream).Dispose();
		}
	}

	/// <summary>
	/// Writes the group big-endian, stopping early: omittedBytes 0 writes 4 bytes, 1 writes 3, 2
	/// writes 2 and 3 writes only the high byte.
	/// </summary>
	private static void WriteGroup(System.IO.Stream stream, uint value, int omittedBytes)
	{
		uint num = value;
		stream.WriteByte((byte)(num >> 24));
		if (omittedBytes == 3)
		{
			return;
		}
		stream.WriteByte((byte)(value >> 16));
		if (omittedBytes == 2)
		{
			return;
		}
		stream.WriteByte((byte)(value >> 8));
		if (omittedBytes != 1)
		{
			stream.WriteByte((byte)value);
		}
	}
}

internal sealed partial class GrowingType : TypeBase2
{
	/// <summary>
	/// Number of dimensions; it drives both the rank marker in the names and equality.
	/// </summary>
	private readonly int rank;

	public GrowingType(RuntimeTypeProxy elementType, int rank)
		: base(elementType)
	{
		this.rank = rank;
	}

	public override string FullName
	{
		get
		{
			string text = GetElementType().FullName;
			// No full name exists when the element type has none or is an open generic definition,
			// matching how reflection reports such array types.
			if (text == null || GetElementType().IsGenericTypeDefinition)
			{
				return null;
			}
			return text + StringTable4.airm(-662501296) + GetRankMarker(rank) + StringTable4.airm(-662237025);
		}
	}

	/// <summary>
	/// Rank 1 returns a fixed marker from the string table; higher ranks return rank - 1 commas, so
	/// rank 3 gives ",,".
	/// </summary>
	private static string GetRankMarker(int rank)
	{
		if (rank == 1)
		{
			return StringTable4.airm(-662457758);
		}
		// The builder comes from a pool and is returned once the string is taken, so it must not
		// be used after ReturnBuilder.
		System.Text.StringBuilder result = StringBuilderPool.RentBuilder();
		int num = 1;
		while (num < rank)
		{
			result.Append(',');
			num++;
			continue;
		}
		string result2 = result.ToString();
		StringBuilderPool.ReturnBuilder(ref result);
		return result2;
	}

	public override int GetArrayRank()
	{
		return rank;
	}

	/// <summary>
	/// Two array types are equal only if both are GrowingType with the same rank and equal element
	/// types; any other Type, including a null one, is unequal.
	/// </summary>
	public override bool Equals(System.Type other)
	{
		if (!(other != (System.Type)null))
		{
			return false;
		}
		if (!(other is GrowingType))
		{
			return false;
		}
		if (other.GetArrayRank() != GetArrayRank())
		{
			return false;
		}
		return GetElementType().Equals(other.GetElementType());
	}

	public override string Name
	{
		get
		{
			return GetElementType().Name + StringTable4.airm(-662501296) + GetRankMarker(rank) + StringTable4.airm(-662237025);
		}
	}

	public override string ToString()
	{
		return GetElementType().ToString() + StringTable4.airm(-662501296) + GetRankMarker(rank) + StringTable4.airm(-662237025);
	}

	internal sealed override System.Collections.Generic.IEnumerable<System.Reflection.ConstructorInfo> __n2cc8a80327f8add6911f7da5(MemberLocator locator)
	{
		return new GrowingConstructorEnumerator(-2)
		{
			zek = this,
			zej = locator
		};
	}
}

/// <summary>
/// Constructor for an array type whose parameter count equals the rank.
/// </summary>
internal sealed class SyntheticConstructor : MethodParameterSource
{
	private readonly int rank;

	private SyntheticConstructor(System.Reflection.MethodInfo method, int rank)
		: base(method)
	{
		this.rank = rank;
	}

	public static SyntheticConstructor Create(System.Type declaringType, int rank)
	{
		SyntheticConstructorInfo info = new SyntheticConstructorInfo(declaringType, rank);
		SyntheticConstructor constructor = new SyntheticConstructor(info, rank);
		// Links the new constructor back into its MethodInfo before returning, so the info and its
		// wrapper refer to each other.
		info.azaf((System.Reflection.MemberInfo)constructor);
		return constructor;
	}

	/// <summary>
	/// Equality rests on the declaring type and the ToString text; any other object, or null, is
	/// unequal.
	/// </summary>
	public override bool Equals(object obj)
	{
		System.Reflection.ConstructorInfo constructorInfo = obj as SyntheticConstructor;
		if ((object)constructorInfo == null)
		{
			return false;
		}
		if (!DeclaringType.Equals(constructorInfo.DeclaringType))
		{
			return false;
		}
		return ToString().Equals(constructorInfo.ToString());
	}

	public override int GetHashCode()
	{
		// Adding rank keeps the hash consistent with Equals, since equal constructors share the
		// declaring type and, through their signature text, the rank.
		return DeclaringType.GetHashCode() + rank;
	}

	/// <summary>
	/// Custom attribute queries are not supported here; each throws the exception built by
	/// ExceptionFactory2.
	/// </summary>
	public override object[] GetCustomAttributes(bool inherit)
	{
		throw ExceptionFactory2.azap();
	}

	public override object[] GetCustomAttributes(System.Type attributeType, bool inherit)
	{
		throw ExceptionFactory2.azap();
	}

	public override bool IsDefined(System.Type attributeType, bool inherit)
	{
		throw ExceptionFactory2.azap();
	}

	private sealed class SyntheticConstructorInfo : MethodInfoBase
	{
		private readonly int parameterCount;

		public SyntheticConstructorInfo(System.Type declaringType, int parameterCount)
			: base(declaringType)
		{
			this.parameterCount = parameterCount;
		}

		public override string Name
		{
			get
			{
				return StringTable4.airm(-662455662);
			}
		}

		public override System.Reflection.ParameterInfo[] GetParameters()
		{
			// Every parameter has the same Int32-kind type, so rank 2 yields two int parameters at
			// positions 0 and 1.
			System.Type indexType = blgd().__n4f470687ea7214eb959bfc9c(ArgumentKind2.Int32);
			System.Reflection.ParameterInfo[] array = new System.Reflection.ParameterInfo[parameterCount];
			for (int i = 0; i < parameterCount; i++)
			{
				array[i] = azaf(indexType, i, null);
			}
			return array;
		}

		public override System.Reflection.MethodAttributes Attributes
		{
			get
			{
				// FamANDAssem combined with Family equals MethodAttributes.Public, so the
				// constructor reads as public and runtime-special.
				return System.Reflection.MethodAttributes.FamANDAssem | System.Reflection.MethodAttributes.Family | System.Reflection.MethodAttributes.RTSpecialName;
			}
		}

		public override System.Type ReturnType
		{
			get
			{
				return blgd().__n4f470687ea7214eb959bfc9c(ArgumentKind2.Void);
			}
		}
	}
}

/// <summary>
/// Holds its first element in a field and allocates an array only once a second element arrives; as
/// a struct, copies share the same array once one exists.
/// </summary>
internal struct ElementList<T> where T : class
{
	private T[] items;

	private T single;

	private int count;

	private int capacity;

	public ElementList(int capacity)
	{
		items = null;
		single = default(T);
		count = 0;
		this.capacity = capacity;
	}

	/// <summary>
	/// With no array yet the single element is returned for any index, so callers must keep index
	/// below Count().
	/// </summary>
	public T this[int index]
	{
		get
		{
			if (items != null)
			{
				return items[index];
			}
			return single;
		}
	}

	/// <summary>
	/// For two or more elements the internal array is trimmed to count and returned itself, not a
	/// copy.
	/// </summary>
	public T[] ToArray()
	{
		if (count == 0)
		{
			return System.Array.Empty<T>();
		}
		if (count == 1)
		{
			return new T[1] { single };
		}
		System.Array.Resize(ref items, count);
		capacity = count;
		return items;
	}

	public void CopyTo(object[] array, int index)
	{
		if (count != 0)
		{
			if (count == 1)
			{
				array[index] = single;
			}
			else
			{
				System.Array.Copy(items, 0, array, index, count);
			}
		}
	}

	public int Count()
	{
		return count;
	}

	public void Add(T item)
	{
		if (count == 0)
		{
			single = item;
		}
		else
		{
			if (count == 1)
			{
				// A requested capacity below 2 cannot hold the first two elements, so it is raised
				// to 4.
				if (capacity < 2)
				{
					capacity = 4;
				}
				items = new T[capacity];
				items[0] = single;
			}
			else if (capacity == count)
			{
				// Doubling when full keeps the cost of adds amortized: capacity 4 grows to 8, then
				// 16.
				int num = 2 * capacity;
				System.Array.Resize(ref items, num);
				capacity = num;
			}
			items[count] = item;
		}
		count++;
	}
}

/// <summary>
/// Matches virtual methods against declared methods of a type to find the ones they override.
/// </summary>
internal sealed class MethodOverrideFinder : MemberResolver<System.Reflection.MethodInfo>
{
	public sealed override System.Collections.Generic.IEnumerable<System.Reflection.MethodInfo> EnumerateMembers(System.Reflection.TypeInfo type)
	{
		return type.DeclaredMethods;
	}

	public sealed override System.Collections.Generic.IEnumerable<System.Reflection.MethodInfo> EnumerateMatches(RuntimeTypeProxy type, MemberLocator locator, RuntimeTypeProxy reflectedType)
	{
		return type.__n2cc8a80327f8add6911f7da5(locator, reflectedType);
	}

	/// <summary>
	/// Always reports false.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public sealed override bool IsAvailable()
	{
		return false;
	}

	public sealed override void GetMethodFlags(System.Reflection.MethodInfo method, out System.Reflection.MethodAttributes access, out bool isStatic, out bool isVirtual, out bool isNewSlot)
	{
		System.Reflection.MethodAttributes attributes = method.Attributes;
		access = attributes & System.Reflection.MethodAttributes.MemberAccessMask;
		isStatic = (attributes & System.Reflection.MethodAttributes.Static) != 0;
		isVirtual = (attributes & System.Reflection.MethodAttributes.Virtual) != 0;
		// VtableLayoutMask has only the NewSlot bit, so this tells whether the method starts a new
		// vtable slot.
		isNewSlot = (attributes & System.Reflection.MethodAttributes.VtableLayoutMask) != 0;
	}

	public sealed override bool AreEquivalent(System.Reflection.MethodInfo left, System.Reflection.MethodInfo right)
	{
		return MemberResolver<System.Reflection.MethodInfo>.SignaturesMatch(left, right);
	}

	/// <summary>
	/// Scans candidates from start up to but excluding end; a non-virtual method never matches.
	/// </summary>
	public sealed override bool TryFindMatch(System.Reflection.MethodInfo method, System.Collections.Generic.IReadOnlyList<System.Reflection.MethodInfo> candidates, int start, int end, out System.Reflection.MethodInfo match)
	{
		match = null;
		if (!method.IsVirtual)
		{
			return false;
		}
		for (int i = start; i < end; i++)
		{
			System.Reflection.MethodInfo methodInfo = candidates[i];
			// A candidate counts only if it is virtual and reuses a slot (not NewSlot) and its
			// signature matches; the first such candidate wins.
			if ((methodInfo.Attributes & (System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.VtableLayoutMask)) == System.Reflection.MethodAttributes.Virtual && AreEquivalent(method, methodInfo))
			{
				match = methodInfo;
				return true;
			}
		}
		return false;
	}

	public sealed override bool AreCompatible(System.Reflection.MethodInfo left, System.Reflection.MethodInfo right)
	{
		return ReflectionBinder.rbj(left, right);
	}
}

internal sealed class ReflectionTypeFactory : IMemberResolver
{
	public RuntimeTypeProxy CreateBasicType(AttributedModule module, TypeHandle handle)
	{
		return new MemberLister(module, handle);
	}

	public RuntimeTypeProxy CreateGenericType(AttributedModule module, TypeHandle handle, System.Type[] typeArguments)
	{
		return new MemberLister(module, handle, typeArguments);
	}

	public RuntimeTypeProxy CreateArrayType(RuntimeTypeProxy elementType, int rank)
	{
		return new GrowingType(elementType, rank);
	}

	public RuntimeTypeProxy CreateVectorType(RuntimeTypeProxy elementType)
	{
		return new ArrayTypeWrapper(elementType);
	}

	public RuntimeTypeProxy __n8e893b18faca5bcb5ba0e388(RuntimeTypeProxy elementType)
	{
		return new bhs(elementType, StringTable4.airm(-662457750));
	}

	public RuntimeTypeProxy CreatePointerType(RuntimeTypeProxy elementType)
	{
		return new bhs(elementType, StringTable4.airm(-662457758));
	}

	public GenericParameterType2 CreateParameterType(AttributedModule module, IndexRange range)
	{
		return new GenericParameterType2(module, range);
	}

	public ExtendedFieldInfo CreateMethodType(AttributedModule module, Cursor cursor, TypeHandle? declaringType, System.Type reflectedType, System.Type[] typeArguments, System.Type[] methodArguments)
	{
		return new ExtendedFieldInfo(module, cursor, declaringType, reflectedType, typeArguments, methodArguments);
	}

	public cup CreateConstructorType(AttributedModule module, HandleRef handle, TypeHandle declaringType, System.Type reflectedType, System.Type[] typeArguments, System.Type[] methodArguments)
	{
		return new cup(module, handle, declaringType, reflectedType, typeArguments, methodArguments);
	}

	public ege CreatePropertyType(AttributedModule module, BlobRef blob, TypeHandle declaringType, System.Type reflectedType, System.Type[] typeArguments, System.Type[] methodArguments)
	{
		return new ege(module, blob, declaringType, reflectedType, typeArguments, methodArguments);
	}

	protected MethodParameterSource WrapMethod(System.Reflection.MethodBase method)
	{
		return new MethodParameterSource(method);
	}

	protected LazyMethodInfo CopyMethod(LazyMethodInfo method)
	{
		return new LazyMethodInfo(method);
	}

	/// <summary>
	/// Builds a lazily read method and chooses its public wrapper; in both branches the lazy method
	/// records that wrapper as its reflected member.
	/// </summary>
	public System.Reflection.MethodBase CreateMethodBase(AttributedModule module, Address address, TypeHandle? declaringType, System.Type reflectedType, System.Type[] typeArguments, System.Type[] methodArguments)
	{
		LazyMethodInfo method = new LazyMethodInfo(module, address, declaringType, reflectedType, typeArguments, methodArguments);
		if (IsConstructor(method))
		{
			MethodParameterSource source = WrapMethod(method);
			method.SetReflectedMember(source);
			return source;
		}
		LazyMethodInfo copy = CopyMethod(method);
		method.SetReflectedMember(copy);
		return copy;
	}

	/// <summary>
	/// A constructor needs the RTSpecialName flag and the ordinal name of an instance or type
	/// constructor; a method merely named that way without the flag is not one.
	/// </summary>
	private static bool IsConstructor(System.Reflection.MethodInfo method)
	{
		if ((method.Attributes & System.Reflection.MethodAttributes.RTSpecialName) == 0)
		{
			return false;
		}
		string text = method.Name;
		if (text.Equals(System.Reflection.ConstructorInfo.ConstructorName, System.StringComparison.Ordinal))
		{
			return true;
		}
		if (text.Equals(System.Reflection.ConstructorInfo.TypeConstructorName, System.StringComparison.Ordinal))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reports that no method body is available, leaving body as passed in.
	/// </summary>
	public bool TryGetMethodBody(LazyMethodInfo method, ref System.Reflection.MethodBody body)
	{
		return false;
	}

	public System.Type CreateGenericParameterType(AttributedModule module, ValueKey key)
	{
		return new TypeProxy(module, key);
	}

	public System.Type CreateGenericInstanceType(AttributedModule module, ZoneId zone, System.Type[] typeArguments, System.Type[] methodArguments)
	{
		return new hig(module, zone, typeArguments, methodArguments);
	}
}
