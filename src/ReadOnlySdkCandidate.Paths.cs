using System;
using System.IO;
using System.Runtime.InteropServices;
using Talrono.FX.Versioning;

// The rest of ReadOnlySdkCandidate (src/ReadOnlySdkCandidate.cs): its paths, version,
// sources and architecture.
sealed partial class ReadOnlySdkCandidate
{
	public string GetRootPath() => m_Root.GetRootPath();

	public string GetPathWithin(string? directory) => m_Root.GetPathWithin(directory);

	/// <summary>
	/// The full path of the candidate's executable (or of its folder when the name is not known),
	/// worked out once.
	/// </summary>
	public string? GetExecutablePath() => m_CachedPath ??= MapPath(ReadOnlyPath());

	/// <summary>
	/// The executable's name within the candidate's folder, or null when it was not recorded.
	/// </summary>
	public string? ReadOnlyPath() => m_Description;

	public string? MapPath(string? relativePath) => m_Root.GetPathWithin(relativePath);

	public SearchSources GetSources() => m_Sources;

	public SemanticVersion GetVersion() => m_Version;

	public Architecture GetArchitecture() => m_Architecture.Value;

	/// <summary>
	/// Reads the machine field of the executable's header (PE or ELF); an executable that is
	/// missing or unknown counts as built for the operating system's architecture.
	/// </summary>
	Architecture DetectArchitecture()
	{
		var path = MapPath(ReadOnlyPath() ?? HostPaths.GetExecutableFileName());
		if (path != null && File.Exists(path))
		{
			try
			{
				using var stream = File.OpenRead(path);
				using var reader = new BinaryReader(stream);
				var magic = reader.ReadUInt32();
				if ((magic & 0xFFFF) == 0x5A4D) // "MZ"
				{
					stream.Position = 0x3C;
					stream.Position = reader.ReadInt32() + 4;
					switch (reader.ReadUInt16())
					{
						case 0x014C: return Architecture.X86;
						case 0x8664: return Architecture.X64;
						case 0x01C4: return Architecture.Arm;
						case 0xAA64: return Architecture.Arm64;
					}
				}
				else if (magic == 0x464C457F) // "\x7FELF"
				{
					stream.Position = 0x12;
					switch (reader.ReadUInt16())
					{
						case 0x03: return Architecture.X86;
						case 0x3E: return Architecture.X64;
						case 0x28: return Architecture.Arm;
						case 0xB7: return Architecture.Arm64;
					}
				}
			}
			catch (IOException)
			{
			}
		}

		return RuntimeInformation.OSArchitecture;
	}
}
