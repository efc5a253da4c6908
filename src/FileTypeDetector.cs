/*
 * Classifies a file as Dll, Exe, NetModule or None, either from its extension or, when the path
 * has none, by reading the file's content. Extension matching lowercases the input and compares it
 * against table strings. Stream sniffing runs three header probes in a fixed order and rewinds to
 * the starting position before each of the later two, because every probe consumes bytes.
 */
using System;
using System.IO;
using System.Text;

static class FileTypeDetector {
    public static ArchiveFormat FileTypeFromExtension(string path) {
        if (path == null)
            throw new ArgumentNullException(StringTable4.Get(-661710659));
        // Lowercasing happens before hashing so that both the hash and the ordinal comparisons
        // below see the same lowercased text.
        path = path.ToLower();

        uint hash = StringHasher.ComputeHash(path);

        // The hash only narrows the candidates; each case still compares the full string
        // ordinally, so a different text that collides on the hash falls through to None.
        switch (hash) {
        case 4001521428:
            if (string.Equals(path, StringTable4.Get(-661710518), StringComparison.Ordinal))
                return ArchiveFormat.Dll;
            break;
        case 2122442753:
            if (string.Equals(path, StringTable4.Get(-661710524), StringComparison.Ordinal))
                return ArchiveFormat.Exe;
            break;
        case 3415599564:
            if (string.Equals(path, StringTable4.Get(-661710507), StringComparison.Ordinal))
                return ArchiveFormat.NetModule;
            break;
        case 2395947597:
            if (string.Equals(path, StringTable4.Get(-661710580), StringComparison.Ordinal))
                return ArchiveFormat.NetModule;
            break;
        case 3799937217:
            if (string.Equals(path, StringTable4.Get(-661710473), StringComparison.Ordinal))
                return ArchiveFormat.NetModule;
            break;
        case 4084935254:
            if (string.Equals(path, StringTable4.Get(-661710555), StringComparison.Ordinal))
                return ArchiveFormat.NetModule;
            break;
        case 1295739759:
            if (string.Equals(path, StringTable4.Get(-661710549), StringComparison.Ordinal))
                return ArchiveFormat.NetModule;
            break;
        case 4108736725:
            if (string.Equals(path, StringTable4.Get(-661710495), StringComparison.Ordinal))
                return ArchiveFormat.NetModule;
            break;
        default:
            break;
        }
        return ArchiveFormat.None;
    }

    public static ArchiveFormat FileTypeFromPath(string path) {
        if (path == null)
            throw new ArgumentNullException(StringTable4.Get(-661710544));

        string extension = Path.GetExtension(path);
        // A path with an extension is classified by the extension alone and the file is never
        // opened; only paths without an extension are read.
        if (!string.IsNullOrEmpty(extension))
            return FileTypeFromExtension(extension);

        using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            return FileTypeFromStream(stream);
    }

    public static ArchiveFormat FileTypeFromStream(Stream stream) {
        if (stream == null)
            throw new ArgumentNullException(StringTable4.Get(-661710387));

        var reader = new BinaryStreamReader(stream, false, true);
        reader.SetBigEndian(true);
        using var r = reader;

        // The start position is remembered so that each later probe reads the same leading bytes.
        long position = r.GetPosition();

        ArchiveFormat type;
        if (TryGetTypeFromName(r, out type))
            return type;

        r.SetPosition(position);

        if (HasIndexHeader(r))
            return ArchiveFormat.Dll;

        r.SetPosition(position);

        if (HasSignature(r))
            return ArchiveFormat.NetModule;

        return ArchiveFormat.None;
    }

    static bool HasSignature(BinaryStreamReader r) {
        // At least five bytes must remain; shorter input is rejected before anything is read.
        if (r.GetBaseStream().Length - r.GetBaseStream().Position < 5)
            return false;

        byte[] data = r.ReadBytes(5);
        string header = Encoding.ASCII.GetString(data);

        if (!string.Equals(StringTable4.Get(-661710374), header, StringComparison.Ordinal))
            return false;

        return true;
    }

    static bool HasIndexHeader(BinaryStreamReader r) {
        if (r.GetBaseStream().Length - r.GetBaseStream().Position < 12)
            return false;

        // Twelve bytes are read as three 32-bit fields: a non-negative count, an unsigned limit
        // that count may not exceed, and a version from 0 to 1000; for example count 3, limit 10,
        // version 2 passes, while count 11 with limit 10 fails.
        int count = r.ReadInt32();
        if (count < 0)
            return false;

        uint limit = r.ReadUInt32();
        if (count > limit)
            return false;

        int version = r.ReadInt32();
        if (version < 0 || version > 1000)
            return false;

        return true;
    }

    static bool TryGetTypeFromName(BinaryStreamReader r, out ArchiveFormat type) {
        type = ArchiveFormat.None;
        // At least nine bytes must remain, more than the five-byte prefix, before anything is
        // read.
        if (r.GetBaseStream().Length - r.GetBaseStream().Position < 9)
            return false;

        long position = r.GetPosition();
        byte[] data = r.ReadBytes(5);
        string header = Encoding.ASCII.GetString(data);

        if (!string.Equals(StringTable4.Get(-662208771), header, StringComparison.Ordinal))
            return false;

        // Once the prefix matches, the reader rewinds so that the whole null-terminated name,
        // prefix included, is read and compared against four names that all map to Exe.
        r.SetPosition(position);
        string name = r.ReadCString();

        if (StringTable4.Get(-661705848).Equals(name, StringComparison.Ordinal) ||
            StringTable4.Get(-661705729).Equals(name, StringComparison.Ordinal) ||
            StringTable4.Get(-661705747).Equals(name, StringComparison.Ordinal) ||
            StringTable4.Get(-661705831).Equals(name, StringComparison.Ordinal)) {
            type = ArchiveFormat.Exe;
            return true;
        }

        return false;
    }
}
