/*
 * Works out what kind of binary a project module, a file or a stream holds by checking the first
 * 32 bytes against two known headers. ClassifyFile and ClassifyStream both hand an open stream to
 * DetectFormat. ClassifyProject reports the module's own file when an entry passes the first
 * filter. If none does but one passes the second filter, it classifies a companion file beside the
 * module instead. FilterCache holds the two filter delegates in static fields so they are built
 * once and then reused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Talrono.FX.IO;
using Talrono.FX.Linq;

static partial class AssemblyClassifier
{
    /// <summary>
    /// DetectFormat compares this against the first four bytes read as a little-endian int.
    /// </summary>
    const int MetadataSignature = 0x424A5342;

    public static void ClassifyProject(
        ArchiveSource source,
        out string file,
        out ArchiveFormat2 format)
    {
        // Both outputs are set first, so each early return leaves them as null and Unknown.
        file = null;
        format = ArchiveFormat2.Unknown;

        IModuleContext context = source.GetModuleContext();
        // With no declaration, or no entry list, the method returns without a result and before
        // the module-file check below can throw.
        List<BlockEntry> entries = context.GetDeclaration()?.GetEntries();
        if (entries == null)
            return;

        // Entries exist but there is no module file to point at, so this is treated as an invalid
        // state rather than an unknown format.
        if (source.GetModuleContext().GetModuleFile() == null)
            throw new InvalidOperationException(StringTable4.GetString(-661688745));

        // The delegate is created on first use and stored, so later calls reuse the same instance.
        var firstFilter = FilterCache.FirstFilter ?? (FilterCache.FirstFilter = FilterCache.Instance.IsFirstKind);
        // A first-kind entry wins outright, and the second filter is never evaluated.
        if (entries.Where(firstFilter).FirstOrDefault() != null)
        {
            file = source.GetModuleContext().GetModuleFile().FullName;
            format = ArchiveFormat2.Module;
            return;
        }

        var secondFilter = FilterCache.SecondFilter ?? (FilterCache.SecondFilter = FilterCache.Instance.IsSecondKind);
        if (entries.Where(secondFilter).FirstOrDefault() == null)
            return;

        // The companion path is the module's full path with only its extension replaced.
        string companionFile = Path.ChangeExtension(context.GetModuleFile().FullName, StringTable4.GetString(-662469995));
        if (File.Exists(companionFile))
        {
            var companionFormat = ClassifyFile(companionFile);
            // The companion is reported only when its header is recognised; otherwise both outputs
            // stay null and Unknown.
            if (companionFormat != ArchiveFormat2.Unknown)
            {
                file = companionFile;
                format = companionFormat;
            }
        }
    }

    public static ArchiveFormat2 ClassifyFile(string file)
    {
        if (string.IsNullOrEmpty(file))
            throw new ArgumentException(StringTable4.GetString(-661688783), StringTable4.GetString(-661688596));

        if (!File.Exists(file))
            throw new FileNotFoundException(StringTable4.GetString(-661688583), file);

        // Waits until the file can be read before opening it.
        FileSystem.WaitForFileReadAccess(file);

        using (var s = File.OpenRead(file))
            return DetectFormat(s);
    }

    public static ArchiveFormat2 ClassifyStream(Stream stream)
    {
        if (stream == null)
            throw new ArgumentNullException(StringTable4.GetString(-661688678));

        // Seeking is required so the original position can be restored afterwards.
        if (!stream.CanSeek)
            throw new ArgumentException(StringTable4.GetString(-661688681), StringTable4.GetString(-661688652));

        long position = stream.Position;
        try
        {
            return DetectFormat(stream);
        }
        finally
        {
            // Runs even when detection throws, so the caller's stream position is never left
            // moved.
            stream.Position = position;
        }
    }

    private static ArchiveFormat2 DetectFormat(Stream s)
    {
        var buf = new byte[32];
        // A read shorter than 32 bytes yields Unknown, even if the bytes present would have
        // matched.
        if (s.Read(buf, 0, buf.Length) == buf.Length)
        {
            // The ASCII prefix check runs before the metadata check, so a buffer matching both is
            // reported as PortableExecutable.
            if (EnumerableEx.StartsWith<byte>(buf, Encoding.ASCII.GetBytes(StringTable4.GetString(-661688511))))
                return ArchiveFormat2.PortableExecutable;
            // The first byte is least significant: bytes 01 02 03 04 give 0x04030201.
            if ((buf[0] | buf[1] << 8 | buf[2] << 16 | buf[3] << 24) == MetadataSignature)
                return ArchiveFormat2.Metadata;
        }
        return ArchiveFormat2.Unknown;
    }

    [Serializable]
    sealed partial class FilterCache
    {
        public static Func<BlockEntry, bool> FirstFilter;
        public static Func<BlockEntry, bool> SecondFilter;
        public static readonly FilterCache Instance = new FilterCache();
    }
}
