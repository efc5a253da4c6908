internal static partial class NativeInterop
{
	/// <summary>
	/// Explicit layout places each field at its stated byte offset whatever the source order, so
	/// offsets must match the native structure exactly. Kind, Style, Width and Height at 0 to 12
	/// form the same header used by KeyRecord, BufferRecord, ExportRecord and TinyRecord.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct ProviderRecord
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public NativeInterop.gb Kind;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public NativeInterop.ga Style;

		[System.Runtime.InteropServices.FieldOffset(8)]
		public uint Width;

		[System.Runtime.InteropServices.FieldOffset(12)]
		public uint Height;

		/// <summary>
		/// Payload, Extra and Scale start 16 bytes apart at 16, 32 and 48; Offset at 56 and Length
		/// at 60 bring the fields to byte 64.
		/// </summary>
		[System.Runtime.InteropServices.FieldOffset(16)]
		public Item2 Payload;

		[System.Runtime.InteropServices.FieldOffset(32)]
		public Extent Extra;

		[System.Runtime.InteropServices.FieldOffset(48)]
		public double Scale;

		[System.Runtime.InteropServices.FieldOffset(56)]
		public uint Offset;

		[System.Runtime.InteropServices.FieldOffset(60)]
		public uint Length;
	}

	/// <summary>
	/// Uses its own prefix, Id at 0 and Mode at 4 instead of Kind and Style; Flags and Reserved at
	/// 32 and 36 end the fields at byte 40.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct ProviderInfo
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public uint Id;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public NativeInterop.ft Mode;

		[System.Runtime.InteropServices.FieldOffset(8)]
		public uint Size;

		[System.Runtime.InteropServices.FieldOffset(12)]
		public uint Count;

		[System.Runtime.InteropServices.FieldOffset(16)]
		public Item2 Data;

		[System.Runtime.InteropServices.FieldOffset(32)]
		public uint Flags;

		[System.Runtime.InteropServices.FieldOffset(36)]
		public uint Reserved;
	}

	/// <summary>
	/// The first five fields of ProviderRecord at the same offsets, ending after Payload.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct KeyRecord
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public NativeInterop.gb Kind;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public NativeInterop.ga Style;

		[System.Runtime.InteropServices.FieldOffset(8)]
		public uint Width;

		[System.Runtime.InteropServices.FieldOffset(12)]
		public uint Height;

		[System.Runtime.InteropServices.FieldOffset(16)]
		public Item2 Payload;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct PropertyRecord
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public uint Id;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public NativeInterop.fx First;

		/// <summary>
		/// Second holds a Quad of four 8-byte doubles, so it spans bytes 8 to 40, and Low lands
		/// right after at 40, High at 44.
		/// </summary>
		[System.Runtime.InteropServices.FieldOffset(8)]
		public NativeInterop.Quad Second;

		[System.Runtime.InteropServices.FieldOffset(40)]
		public uint Low;

		[System.Runtime.InteropServices.FieldOffset(44)]
		public uint High;
	}

	/// <summary>
	/// The shared header plus three Item2 fields 16 bytes apart at 16, 32 and 48.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct BufferRecord
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public NativeInterop.gb Kind;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public NativeInterop.ga Style;

		[System.Runtime.InteropServices.FieldOffset(8)]
		public uint Width;

		[System.Runtime.InteropServices.FieldOffset(12)]
		public uint Height;

		[System.Runtime.InteropServices.FieldOffset(16)]
		public Item2 Primary;

		[System.Runtime.InteropServices.FieldOffset(32)]
		public Item2 Secondary;

		[System.Runtime.InteropServices.FieldOffset(48)]
		public Item2 Tertiary;
	}

	/// <summary>
	/// Shorter header, where Size at 8 takes the place of Width and Height.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct SmallRecord
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public NativeInterop.gb Kind;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public NativeInterop.ga Style;

		[System.Runtime.InteropServices.FieldOffset(8)]
		public uint Size;
	}

	/// <summary>
	/// BufferRecord without Tertiary: the same header and Item2 fields at 16 and 32.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct ExportRecord
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public NativeInterop.gb Kind;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public NativeInterop.ga Style;

		[System.Runtime.InteropServices.FieldOffset(8)]
		public uint Width;

		[System.Runtime.InteropServices.FieldOffset(12)]
		public uint Height;

		[System.Runtime.InteropServices.FieldOffset(16)]
		public Item2 Primary;

		[System.Runtime.InteropServices.FieldOffset(32)]
		public Item2 Secondary;
	}

	/// <summary>
	/// Two coordinate pairs as doubles at 0, 8, 16 and 24, 32 bytes in all, which the
	/// PropertyRecord offsets depend on.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct Quad
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public double X1;

		[System.Runtime.InteropServices.FieldOffset(8)]
		public double Y1;

		[System.Runtime.InteropServices.FieldOffset(16)]
		public double X2;

		[System.Runtime.InteropServices.FieldOffset(24)]
		public double Y2;
	}

	/// <summary>
	/// Only the shared 16-byte header, Kind through Height, laid out as in the larger records.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct TinyRecord
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public NativeInterop.gb Kind;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public NativeInterop.ga Style;

		[System.Runtime.InteropServices.FieldOffset(8)]
		public uint Width;

		[System.Runtime.InteropServices.FieldOffset(12)]
		public uint Height;
	}
}
