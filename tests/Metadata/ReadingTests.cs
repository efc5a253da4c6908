using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

public class ReadingTests
{
	// The reader knows the metadata streams by names that are hidden strings; the stand-in string
	// table gives them as "S<key>". A copy of the built assembly whose stream headers carry those
	// texts (and only the streams the listing needs) is therefore what the reader can open here.
	static readonly (string Name, int Key)[] StreamKeys =
	{
		("#~", 1680892288), ("#Strings", 1680947773), ("#Blob", 1680947800)
	};

	internal static string CopyWithStandInStreamNames(string assemblyPath) => CopyWithStandInStreamNames(assemblyPath, out _);

	/// <summary>
	/// The copy, and where in it the tables stream starts.
	/// </summary>
	internal static string CopyWithStandInStreamNames(string assemblyPath, out int tables)
	{
		byte[] image = File.ReadAllBytes(assemblyPath);
		// The metadata root: its signature followed by a runtime version text such as "v4.0.30319".
		int root = IndexOf(image, Encoding.ASCII.GetBytes("BSJB"), 0);
		while (image[root + 16] != (byte)'v')
			root = IndexOf(image, Encoding.ASCII.GetBytes("BSJB"), root + 1);
		int position = root + 12;
		int versionLength = BitConverter.ToInt32(image, position);
		position += 4 + versionLength + 2;
		int count = BitConverter.ToUInt16(image, position);
		position += 2;
		var streams = new Dictionary<string, (int Offset, int Size)>();
		for (int i = 0; i < count; i++)
		{
			int offset = BitConverter.ToInt32(image, position), size = BitConverter.ToInt32(image, position + 4);
			int end = Array.IndexOf(image, (byte)0, position + 8);
			streams[Encoding.ASCII.GetString(image, position + 8, end - position - 8)] = (offset, size);
			position = end + 1 + (4 - (end + 1 - position) % 4) % 4;
		}

		var header = new BinaryWriter(new MemoryStream());
		header.Write(0);
		header.Write((short)0);
		header.Write((short)StreamKeys.Length);
		foreach (var (name, key) in StreamKeys)
		{
			header.Write(streams[name].Offset);
			header.Write(streams[name].Size);
			byte[] text = Encoding.ASCII.GetBytes(StringTable2.Get(key));
			header.Write(text);
			header.Write(new byte[4 - text.Length % 4]);
		}
		byte[] bytes = ((MemoryStream)header.BaseStream).ToArray();
		Assert.True(bytes.Length <= position - root - 12);
		Array.Clear(image, root + 12, position - root - 12);
		bytes.CopyTo(image, root + 12);
		tables = root + streams["#~"].Offset;

		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dll");
		File.WriteAllBytes(path, image);
		return path;
	}

	static int IndexOf(byte[] bytes, byte[] value, int start)
	{
		for (int i = start; i <= bytes.Length - value.Length; i++)
		{
			int j = 0;
			while (j < value.Length && bytes[i + j] == value[j])
				j++;
			if (j == value.Length)
				return i;
		}
		return -1;
	}

	[Fact]
	public void TheJobListsTheNameVersionReferencesTypesAndMembersOfAnAssembly()
	{
		string path = CopyWithStandInStreamNames(typeof(Program).Assembly.Location);
		try
		{
			var result = StartTests.Start("metadata", path);
			Assert.Equal(0, result.ExitCode);
			string text = result.Output;
			Assert.Contains("assembly Security " + typeof(Program).Assembly.GetName().Version, text);
			Assert.Contains("reference mscorlib 4.0.0.0", text);
			Assert.Contains("type PeMetadataReader" + Environment.NewLine, text);
			Assert.Contains("  field sourceStream" + Environment.NewLine + "  field byteSource", text);
			Assert.Contains("  method RunCore", text);
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void ATableLargerThanItsStreamIsRejected()
	{
		string path = CopyWithStandInStreamNames(typeof(Program).Assembly.Location, out int tables);
		try
		{
			// The row counts follow the 24-byte tables header; Module, TypeRef and TypeDef come
			// first, so the third count is the TypeDef table's.
			byte[] image = File.ReadAllBytes(path);
			BitConverter.GetBytes(0x00FFFFFF).CopyTo(image, tables + 24 + 2 * 4);
			File.WriteAllBytes(path, image);

			var error = Assert.Throws<BadImageFormatException>(() => new PeMetadataReader(path));
			Assert.Contains("row count", error.Message);
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void AFileThatIsNoAssemblyGivesTheReadersOwnError()
	{
		string path = Path.GetTempFileName();
		try
		{
			File.WriteAllText(path, "not an assembly");
			var error = Assert.Throws<MetadataFormatException>(() => new PeMetadataReader(path));
			Assert.Equal(ErrorMessages.InvalidDosSignature(), error.Message);

			// The built assembly as it is: its headers are read, but its streams carry their real
			// names, which the stand-in string table does not give.
			error = Assert.Throws<MetadataFormatException>(() => new PeMetadataReader(typeof(Program).Assembly.Location));
			Assert.Equal(ErrorMessages.MissingTablesStream(), error.Message);
		}
		finally
		{
			File.Delete(path);
		}
	}
}
