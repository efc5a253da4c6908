/*
 * Builds signature header blobs from an RSA key held in a key container, a certificate or a raw
 * key blob, and signs or verifies a file in place. Signing opens the file through SignedFileReader
 * and can write records first. It then sets or clears the StrongNameSigned flag, hashes the
 * segments EnumerateHashSegments yields around the signature slot, writes the byte-reversed RSA
 * signature into that slot and finally rewrites the checksum field. Verifying repeats the same
 * hash with a key taken from the publisher key, a counter key attribute or a key store entry. The
 * key store is loaded once per instance and shared by all of these paths.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Talrono.FX;

sealed partial class AuthenticodeSigner
{
    /// <summary>
    /// Key store settings, created by RegistryScanner.aaye() on first use through GetKeyStore and
    /// reused by every later call on this instance.
    /// </summary>
    RegistryScanner? keyStore;

    /// <summary>
    /// Returns the signature header blob for the public key of an existing key container; the RSA
    /// object is disposed once the blob is built.
    /// </summary>
    public byte[] SignWithKeyContainer(string keyContainerName, DigestAlgorithm digestAlgorithm)
    {
        if (string.IsNullOrEmpty(keyContainerName))
            throw new ArgumentException(Res.i0019, nameof(keyContainerName));

        using var rsa = OpenKeyContainer(keyContainerName);

        return this.BuildSignatureBlob(rsa, digestAlgorithm);
    }

    /// <summary>
    /// UseExistingKey makes the provider fail instead of creating a new key when the container name
    /// is unknown; the key store settings choose the machine store and the key number.
    /// </summary>
    RSA OpenKeyContainer(string keyContainerName)
    {
        var flags = CspProviderFlags.UseExistingKey;
        var settings = GetKeyStore();
        if (settings.umo())
            flags |= CspProviderFlags.UseMachineKeyStore;

        return new RSACryptoServiceProvider(
            new CspParameters
            {
                Flags = flags,
                KeyContainerName = keyContainerName,
                KeyNumber = settings.aaxz()
            });
    }

    /// <summary>
    /// The certificate factory only runs when the bytes are recognised as certificate data, so the
    /// password provider is not asked for raw key blobs.
    /// </summary>
    public byte[] SignWithCertificateBytes(byte[] certificateData, PasswordProvider passwordProvider, DigestAlgorithm digestAlgorithm)
    {
        return this.SignWithCertificateCore(
            certificateData,
            (ValueTuple<byte[], PasswordProvider> p) => LoadCertificateFromBytes(p.Item1, p.Item2),
            (certificateData, passwordProvider),
            digestAlgorithm);
    }

    public byte[] SignWithCertificateFile(string certificatePath, PasswordProvider passwordProvider, DigestAlgorithm digestAlgorithm)
    {
        if (certificatePath == null)
            throw new ArgumentNullException(nameof(certificatePath));

        // The whole file is read up front so its bytes can be classified; a certificate is still
        // loaded again from the path, not from these bytes.
        byte[] certificateData = File.ReadAllBytes(certificatePath);

        return this.SignWithCertificateCore(
            certificateData,
            (ValueTuple<string, PasswordProvider> p) => LoadCertificateFromFile(p.Item1, p.Item2),
            (certificatePath, passwordProvider),
            digestAlgorithm);
    }

    /// <summary>
    /// Dispatches on the content of keyData: certificate data yields the certificate's RSA public
    /// key, bytes equal to StandardKey.kii come back unchanged, and anything else is parsed as a
    /// key blob. Every branch except the standard key ends in BuildSignatureBlob.
    /// </summary>
    byte[] SignWithCertificateCore<TContext>(byte[] keyData, Func<TContext, X509Certificate2> certificateFactory, TContext context, DigestAlgorithm digestAlgorithm)
    {
        if (keyData == null)
            throw new ArgumentNullException(nameof(keyData));

        if (CertificateFormat.glc(keyData))
        {
            using var certificate = certificateFactory(context);

            // Only the public key is needed to describe the signer; a certificate without an RSA
            // key is rejected.
            var publicKey = certificate.GetRSAPublicKey() ??
                            throw new InvalidOperationException(Res.i0008);

            return this.BuildSignatureBlob(publicKey, digestAlgorithm);
        }
        else if (ArrayEqualityComparer.Equals(keyData, StandardKey.kii))
        {
            // A clone is returned so callers cannot alter the shared StandardKey.kii array.
            return (byte[])StandardKey.kii.Clone();
        }
        else
        {
            // Raw blobs go through ParseKeyBlob, so both public and private blobs are accepted
            // here; only the public part ends up in the result.
            var cursor = Cursor.jez(keyData);
            using var rsa = CreateRsa(ParseKeyBlob(ref cursor));
            return this.BuildSignatureBlob(rsa, digestAlgorithm);
        }
    }

    /// <summary>
    /// Converts a serialized key into RSAParameters by its first byte: 6 is a public key blob, 7 a
    /// private key blob, and 0 a signature header whose key algorithm must be 9216, whose embedded
    /// key is then parsed recursively. Any other type, an unreadable header or another key
    /// algorithm ends in the CryptographicException at the end.
    /// </summary>
    static RSAParameters ParseKeyBlob(ref Cursor cursor)
    {
        // An empty input is rejected with an ArgumentException before any byte is read.
        if (cursor.jfb() == 0)
            throw new ArgumentException(Res.i0022, Res.i0021);

        byte blobType = cursor.ydi();

        switch (blobType)
        {
            case 0:
                {
                    SignatureHeader header;
                    try
                    {
                        header = SignatureHeader.qyk(ref cursor);
                    }
                    catch
                    {
                        // A header that fails to parse falls through to the CryptographicException
                        // below instead of surfacing the parse error.
                        break;
                    }

                    if (header.qyh == 9216)
                    {
                        // The embedded key is parsed from its own cursor, so a header whose key is
                        // itself a type 0 header is unwrapped again.
                        var inner = Cursor.jez(header.qyj);
                        return ParseKeyBlob(ref inner);
                    }

                    break;
                }

            case 6:
                return ParsePublicKeyBlob(cursor);

            case 7:
                return ParsePrivateKeyBlob(cursor);
        }

        throw new CryptographicException(Res.i0088);
    }

    /// <summary>
    /// Called with the kind of secret wanted; the loaders dispose the returned SecureString as soon
    /// as the certificate is constructed.
    /// </summary>
    public delegate SecureString PasswordProvider(PasswordKind kind);

    /// <summary>
    /// Loads with Exportable storage flags; the password is only needed during construction and is
    /// disposed right after.
    /// </summary>
    static X509Certificate2 LoadCertificateFromFile(string path, PasswordProvider passwordProvider)
    {
        using var secret = passwordProvider(PasswordKind.sec_USER_INTERACTIVE);
        return new X509Certificate2(path, secret, X509KeyStorageFlags.Exportable);
    }

    static X509Certificate2 LoadCertificateFromBytes(byte[] data, PasswordProvider passwordProvider)
    {
        using var certificateSecret = passwordProvider(PasswordKind.sec_USER_INTERACTIVE);
        return new X509Certificate2(data, certificateSecret, X509KeyStorageFlags.Exportable);
    }

    /// <summary>
    /// Serializes the key header and RSA key data into one buffer, then wraps that buffer as qyj of
    /// a SignatureHeader whose qyh is the key header's Value (9216) and whose qyi is the digest
    /// algorithm. VerifySignatureBlob relies on this output being byte-identical for the same key
    /// and algorithm.
    /// </summary>
    byte[] BuildSignatureBlob(RSA rsa, DigestAlgorithm digestAlgorithm)
    {
        if (rsa == null)
            throw new ArgumentNullException(nameof(rsa));

        if (!IsSupportedAlgorithm(digestAlgorithm))
            throw new ArgumentOutOfRangeException(nameof(digestAlgorithm));

        // Default is resolved after the range check, so the header records the key store's chosen
        // algorithm rather than Default.
        if (digestAlgorithm == DigestAlgorithm.Default)
            digestAlgorithm = GetKeyStore().aaya();

        var cryptoKey = ExportKeyStructures(rsa);

        // Each serialization uses a fresh TreeNode so the key bytes and the outer header do not
        // share a buffer.
        var writer = new TreeNode(256);
        cryptoKey.Item1.dki(writer);
        cryptoKey.Item2.hkb(writer);
        byte[] key = writer.zpa();

        var header = new SignatureHeader
        {
            qyh = (int)cryptoKey.Item1.Value,
            qyi = digestAlgorithm,
            qyj = key
        };

        writer = new TreeNode(256);
        header.qyk(writer);
        return writer.zpa();
    }

    /// <summary>
    /// Exports the public part only. The modulus is reversed in place into the opposite byte order,
    /// and its bit length comes from its byte count: a 256-byte modulus gives 2048.
    /// </summary>
    static (Header2, RsaKeyData) ExportKeyStructures(RSA rsa)
    {
        var header = new Header2
        {
            Low = 6,
            High = 2,
            Value = 9216
        };

        var parameters = rsa.ExportParameters(false);
        var exponent = parameters.Exponent ?? throw new InvalidOperationException(Res.i0097);
        // The exponent must fit in a uint, so more than 4 bytes are rejected; the common exponent
        // 01 00 01 becomes 65537.
        if (exponent.Length > 4)
            throw new InvalidOperationException(Res.i0070);

        var modulus = parameters.Modulus ?? throw new InvalidOperationException(Res.i0081);
        Array.Reverse(modulus, 0, modulus.Length);

        var keyData = new RsaKeyData
        {
            hjx = 826364754u,
            hjy = (uint)(modulus.Length * 8),
            hjz = ExponentToUInt(exponent),
            hka = modulus
        };

        return (header, keyData);
    }

    /// <summary>
    /// Reads up to four bytes as a big-endian unsigned value: {0x01, 0x00, 0x01} gives (1 &lt;&lt;
    /// 16) + 0 + 1 = 65537, and an empty array gives 0.
    /// </summary>
    static uint ExponentToUInt(byte[] source)
    {
        int size = source.Length;

        return size switch
        {
            0 => 0,
            1 => source[0],
            2 => ((uint)source[0] << 8) + source[1],
            3 => ((uint)source[0] << 16) + ((uint)source[1] << 8) + source[2],
            >= 4 => Talrono.FX.BigEndianBitConverter.ToUInt32(source),
            _ => throw new ArgumentException(Res.i0077, Res.i0079)
        };
    }

    /// <summary>
    /// Default is allowed here because callers resolve it through the key store or a fixed fallback
    /// before hashing; CreateHashAlgorithm and GetHashAlgorithmName reject it.
    /// </summary>
    static bool IsSupportedAlgorithm(DigestAlgorithm digestAlgorithm)
    {
        return digestAlgorithm switch
        {
            DigestAlgorithm.Default => true,
            DigestAlgorithm.Sha1 => true,
            DigestAlgorithm.Sha256 => true,
            DigestAlgorithm.Sha384 => true,
            DigestAlgorithm.Sha512 => true,
            _ => false
        };
    }

    /// <summary>
    /// Returns the publisher public key bytes recorded in a file's metadata without checking any
    /// signature.
    /// </summary>
    public byte[] ReadSignature(string path)
    {
        if (path == null)
            throw new ArgumentNullException(nameof(path));

        SignedFileReader? reader = null;

        try
        {
            AssemblyContext context;
            try
            {
                reader = new SignedFileReader(File.OpenRead(path));
                context = SignatureParser.prv(reader);
            }
            catch (Exception exception)
            {
                // Failures opening or parsing the file are wrapped with the path in the message;
                // failures from GetPublisherInfo propagate unwrapped.
                throw new InvalidOperationException(Res.i0083 + path + Res.i0084, exception);
            }

            return GetPublisherInfo(context).Item1;
        }
        finally
        {
            // The reader is disposed on every path, including when parsing threw.
            reader?.Dispose();
        }
    }

    /// <summary>
    /// Loads the key from an existing container and signs the file with it; the container key is
    /// disposed when signing ends.
    /// </summary>
    public void SignFileWithContainer(string path, string keyContainerName, SignOptions options)
    {
        using var rsa = OpenKeyContainer(keyContainerName);

        this.SignFileWithKey(path, rsa, options);
    }

    /// <summary>
    /// A certificate is loaded from certificatePath itself; the bytes read here only decide between
    /// certificate and raw blob handling.
    /// </summary>
    public void SignFileWithCertificateFile(string path, string certificatePath, SignOptions options, PasswordProvider passwordProvider)
    {
        if (certificatePath == null)
            throw new ArgumentNullException(nameof(certificatePath));

        var certificateData = File.ReadAllBytes(certificatePath);

        this.SignFileWithCertificateCore(
            path,
            certificateData,
            (ValueTuple<string, PasswordProvider> p) => LoadCertificateFromFile(p.Item1, p.Item2),
            (certificatePath, passwordProvider),
            options);
    }

    public void SignFileWithCertificateBytes(string path, byte[] certificateData, SignOptions options, PasswordProvider passwordProvider)
    {
        this.SignFileWithCertificateCore(
            path,
            certificateData,
            (ValueTuple<byte[], PasswordProvider> p) => LoadCertificateFromBytes(p.Item1, p.Item2),
            (certificateData, passwordProvider),
            options);
    }

    /// <summary>
    /// Signing needs a private key: certificate data must carry an RSA private key, and a raw blob
    /// must yield both P and Q, so a public-only blob is rejected with the same message.
    /// </summary>
    void SignFileWithCertificateCore<TContext>(string path, byte[] keyData, Func<TContext, X509Certificate2> certificateFactory, TContext context, SignOptions options)
    {
        if (path == null)
            throw new ArgumentNullException(nameof(path));

        if (keyData == null)
            throw new ArgumentNullException(nameof(keyData));

        if (CertificateFormat.glc(keyData))
        {
            using X509Certificate2 certificate = certificateFactory(context);

            var rsa = certificate.GetRSAPrivateKey() ??
                      throw new ArgumentException(Res.i0074);

            this.SignFileWithKey(path, rsa, options);
        }
        else
        {
            var cursor = Cursor.jez(keyData);
            var rsaParameters = ParseKeyBlob(ref cursor);
            if (rsaParameters.P == null || rsaParameters.Q == null)
                throw new ArgumentException(Res.i0074);

            using var rsa = CreateRsa(rsaParameters);
            this.SignFileWithKey(path, rsa, options);
        }
    }

    /// <summary>
    /// Reads the digest algorithm from the header of the file's counter key, or its publisher key
    /// when none exists, then requires rsa to match that key. Mismatches throw unless delay signing
    /// or an allowed standard key skips the comparison.
    /// </summary>
    void ExtractDigestAlgorithm(AssemblyContext context, RSA rsa, SignOptions options, out DigestAlgorithm digestAlgorithm)
    {
        var signature = GetSignatureBytes(context);
        var cursor = Cursor.jez(signature);
        digestAlgorithm = SignatureHeader.qyk(ref cursor).qyi;

        if (!this.VerifySignatureBlob(signature, rsa, options))
            throw new ArgumentException(Res.i0089);
    }

    /// <summary>
    /// Patches the file in place: optional records first, then the flags, signature and checksum. A
    /// null rsa writes only the records and leaves flags, signature and checksum untouched.
    /// </summary>
    public void SignFileWithKey(string path, RSA? rsa, SignOptions options)
    {
        if (path == null)
            throw new ArgumentNullException(nameof(path));

        // The reader parses the same stream that is written, so offsets taken from its layout
        // address this stream directly.
        using var stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);

        using var reader = new SignedFileReader(stream);
        // Files for which the reader's qwz() check fails are rejected before anything is written.
        if (!reader.qwz())
            throw new ArgumentException(Res.i0149, Res.i0104);

        AssemblyContext context = SignatureParser.prv(reader);

        if ((options & SignOptions.WriteRecords) != 0)
        {
            // Each record is written at its own position, and the layout used below was taken
            // before these writes.
            foreach (var record in this.EnumerateSignatureRecords(reader, context, path))
                WriteSignatureRecord(stream, record);
        }

        if (rsa == null)
            return;

        try
        {
            // The checksum is rewritten in finally, so even when signing throws after the flags
            // record was written, the checksum field matches the bytes now in the file.
            this.WriteSignedDigest(stream, reader.aaer(), context, rsa, options);
        }
        finally
        {
            WriteSignatureSize(stream, reader.aaer());
        }
    }

    /// <summary>
    /// Sums the segments EnumerateRange yields for the 4-byte field at pbe() + 64 into a folded
    /// 16-bit value, adds the stream length and writes the result little-endian into that field. It
    /// must run after every other write, since any later change makes the stored value stale.
    /// </summary>
    static void WriteSignatureSize(Stream stream, FileLayout layout)
    {
        uint checksum;
        int checksumOffset = layout.pbe() + 64;
        var checksumField = (checksumOffset, 4);
        using (var source = CreateStreamRange(stream))
            checksum = ComputeChecksum(EnumerateRange(new ByteSegment(source.iwt()), checksumField)) + (uint)stream.Length;

        var checksumRecord = SignatureRecord.Create(checksumOffset, LittleEndianBitConverter.GetBytes(checksum));
        WriteSignatureRecord(stream, checksumRecord);
    }

    /// <summary>
    /// Order matters: the flags record is written before hashing so the hash covers the new flag
    /// value, and the signature goes last into the slot the hash segments are built around.
    /// </summary>
    void WriteSignedDigest(Stream stream, FileLayout layout, AssemblyContext context, RSA rsa, SignOptions options)
    {
        this.ExtractDigestAlgorithm(context, rsa, options, out DigestAlgorithm signatureAlgorithm);
        // A Default algorithm in the header falls back to the key store's choice, the same
        // resolution BuildSignatureBlob applies.
        var digestAlgorithm = signatureAlgorithm == DigestAlgorithm.Default ? GetKeyStore().aaya() : signatureAlgorithm;

        // Flags default to 0 when zom() is null; delay signing clears StrongNameSigned and full
        // signing sets it, and other bits are kept.
        var headerFlags = layout.zom()?.zra() ?? 0;

        if ((options & SignOptions.DelaySign) == 0)
            headerFlags |= PeFlags.StrongNameSigned;
        else
            headerFlags &= ~PeFlags.StrongNameSigned;

        // Written at pbf() + 16 as a little-endian uint.
        var flagsRecord = SignatureRecord.Create(layout.pbf() + 16, LittleEndianBitConverter.GetBytes((uint)headerFlags));
        WriteSignatureRecord(stream, flagsRecord);

        var location = GetSignatureLocation(layout);
        byte[] hash;
        // The range is created after the flags record is written, so it covers the stream as it is
        // now.
        using (var source = CreateStreamRange(stream))
        {
            var segments = EnumerateHashSegments(new ByteSegment(source.iwt()), layout, location);

            using var hashAlgorithm = CreateHashAlgorithm(digestAlgorithm);
            hash = ComputeHashOfSegments(segments, hashAlgorithm);
        }

        // Uses PKCS#1 v1.5 padding; the result is reversed into the byte order the file stores,
        // which VerifyFile undoes before verifying.
        byte[] signature = rsa.SignHash(hash, GetHashAlgorithmName(digestAlgorithm), RSASignaturePadding.Pkcs1);
        Array.Reverse(signature);

        // The slot size must equal the signature length exactly: a 2048-bit key gives 256 bytes
        // and needs a 256-byte slot, and a (0, 0) location from GetSignatureLocation always fails
        // here.
        if (location.fieldSize != signature.Length)
            throw new InvalidOperationException(Res.i0082);

        var signatureRecord = SignatureRecord.Create(location.offset, signature);
        WriteSignatureRecord(stream, signatureRecord);
    }

    /// <summary>
    /// Covers the stream from offset 0 to its current length.
    /// </summary>
    static ByteSource CreateStreamRange(Stream stream)
    {
        return new FileByteSource(stream, 0, (int)stream.Length, true);
    }

    /// <summary>
    /// Adds 16-bit words through AddChecksumWord. A segment may end on an odd byte: that byte is
    /// carried as the low half and paired with the next non-empty segment's first byte as the high
    /// half, so {0x12} followed by {0x34, …} contributes 0x3412. A byte left after the last segment
    /// is added alone.
    /// </summary>
    static uint ComputeChecksum(IEnumerable<ByteSegment> segments)
    {
        uint sum = 0;
        // -1 marks that no byte is pending; otherwise it holds a byte value from 0 to 255.
        int low = -1;

        foreach (var segment in segments)
        {
            // Empty segments are skipped so a pending byte waits for the next segment that has
            // data.
            if (segment.Length == 0)
                continue;

            var cursor = new Cursor(segment);

            if (low >= 0)
                sum = AddChecksumWord(sum, (ushort)((cursor.ydr() << 8) | low));

            while (cursor.jfb() >= 2)
                sum = AddChecksumWord(sum, cursor.ydl());

            low = cursor.jfb() > 0 ? cursor.ydr() : -1;
        }

        if (low >= 0)
            sum = AddChecksumWord(sum, (ushort)low);

        return sum;
    }

    /// <summary>
    /// Translates the data directory's address into a file offset through the section that contains
    /// it: offset = osh() + (rce() − osf()). For example, rce() 0x2050, osf() 0x2000 and osh()
    /// 0x400 give 0x450, with rcf() as the slot size. Returns (0, 0) when pbb finds no section.
    /// </summary>
    static (int offset, int fieldSize) GetSignatureLocation(FileLayout layout)
    {
        // A null zom() yields a default directory, whose address is then looked up like any other.
        var dataDirectory = layout.zom()?.pis() ?? default;
        int sectionIndex = layout.pbb(dataDirectory.rce());
        if (sectionIndex == -1)
            return default;

        var sections = layout.wrp;
        var sectionHeader = sections[sectionIndex];

        return (
            sectionHeader.osh() + (dataDirectory.rce() - sectionHeader.osf()),
            dataDirectory.rcf()
        );
    }

    /// <summary>
    /// Writes the payload at record.Position and leaves the stream positioned at that same offset
    /// afterwards, whether or not the write succeeded.
    /// </summary>
    static void WriteSignatureRecord(Stream stream, SignatureRecord record)
    {
        int position = record.Position;
        try
        {
            stream.Position = record.Position;
            byte[] data = record.Payload;
            stream.Write(data, 0, data.Length);
        }
        finally
        {
            stream.Position = position;
        }
    }

    /// <summary>
    /// Feeds every segment in 4096-byte chunks and then an empty final block, so the hash covers
    /// the segments concatenated in order; Initialize first resets any earlier state of the
    /// instance.
    /// </summary>
    static byte[] ComputeHashOfSegments(IEnumerable<ByteSegment> segments, HashAlgorithm hashAlgorithm)
    {
        hashAlgorithm.Initialize();

        foreach (var segment in segments)
        foreach (var chunk in ReadChunks(segment, 4096))
            hashAlgorithm.TransformBlock(chunk, 0, chunk.Length, null, 0);

        hashAlgorithm.TransformFinalBlock([], 0, 0);

        return hashAlgorithm.Hash ?? throw new InvalidOperationException(Res.i0078);
    }

    /// <summary>
    /// Hashes the complete file contents; Default is not accepted because CreateHashAlgorithm
    /// rejects it.
    /// </summary>
    static byte[] ComputeFileHash(string path, DigestAlgorithm digestAlgorithm)
    {
        using var fs = File.OpenRead(path);
        using var hasher = CreateHashAlgorithm(digestAlgorithm);
        return hasher.ComputeHash(fs);
    }

    /// <summary>
    /// Returns the shared key store, creating it on the first call.
    /// </summary>
    RegistryScanner GetKeyStore()
    {
        EnsureKeyStore();
        return keyStore!;
    }

    void EnsureKeyStore()
    {
        if (keyStore == null)
            keyStore = RegistryScanner.aaye();
    }

    /// <summary>
    /// Default and unknown values throw NotSupportedException, so callers must resolve Default
    /// before calling.
    /// </summary>
    static HashAlgorithm CreateHashAlgorithm(DigestAlgorithm digestAlgorithm)
    {
        return digestAlgorithm switch
        {
            DigestAlgorithm.Sha1 => SHA1.Create(),
            DigestAlgorithm.Sha256 => SHA256.Create(),
            DigestAlgorithm.Sha384 => SHA384.Create(),
            DigestAlgorithm.Sha512 => SHA512.Create(),
            _ => throw new NotSupportedException(string.Format(Res.i0039, digestAlgorithm))
        };
    }

    /// <summary>
    /// Accepts the same four algorithms as CreateHashAlgorithm and names them for RSA sign and
    /// verify calls.
    /// </summary>
    static HashAlgorithmName GetHashAlgorithmName(DigestAlgorithm digestAlgorithm)
    {
        return digestAlgorithm switch
        {
            DigestAlgorithm.Sha1 => HashAlgorithmName.SHA1,
            DigestAlgorithm.Sha256 => HashAlgorithmName.SHA256,
            DigestAlgorithm.Sha384 => HashAlgorithmName.SHA384,
            DigestAlgorithm.Sha512 => HashAlgorithmName.SHA512,
            _ => throw new NotSupportedException(string.Format(Res.i0039, digestAlgorithm))
        };
    }

    /// <summary>
    /// Imports into the platform RSA implementation first. On Windows, a failed import is retried
    /// with a CSP in the machine key store, and if that also fails the first exception is thrown.
    /// </summary>
    static RSA CreateRsa(RSAParameters parameters)
    {
        try
        {
            var rsa = RSA.Create();
            rsa.ImportParameters(parameters);
            return rsa;
        }
        catch (CryptographicException exception) when (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            try
            {
                var rsa = new RSACryptoServiceProvider(new CspParameters { Flags = CspProviderFlags.UseMachineKeyStore });
                rsa.ImportParameters(parameters);
                return rsa;
            }
            catch
            {
                throw exception;
            }
        }
    }

    /// <summary>
    /// The key header must have Low 6, High 2 and Flags 0, and the RSA data magic must equal
    /// 826364754. Any failure, including these checks, is rethrown as a CryptographicException
    /// wrapping the original.
    /// </summary>
    static RSAParameters ParsePublicKeyBlob(Cursor cursor)
    {
        Header2 header;
        RsaKeyData keyData;
        byte[] modulus;
        RSAParameters parameters;

        try
        {
            header = Header2.dki(ref cursor);
            if (header.Low != 6 || header.High != 2 || header.Flags != 0)
                throw new CryptographicException(Res.i0072);
            keyData = RsaKeyData.hkb(ref cursor);
            if (keyData.hjx != 826364754u)
                throw new CryptographicException(Res.i0097);
            modulus = keyData.hka;
            // The stored modulus is reversed in place into the big-endian order RSAParameters
            // expects.
            Array.Reverse(modulus);
            // The exponent uint becomes big-endian bytes with leading zeros removed: 65537 gives
            // 00 01 00 01 and then 01 00 01.
            parameters = new RSAParameters
            {
                Exponent = TrimLeadingZeros(BigEndianBitConverter.GetBytes(keyData.hjz)),
                Modulus = modulus
            };
            return parameters;
        }
        catch (Exception ex)
        {
            throw new CryptographicException(Res.i0073, ex);
        }
    }

    /// <summary>
    /// Same shape as ParsePublicKeyBlob, but it requires Low 7 and magic 843141970, and it reverses
    /// each private component in place.
    /// </summary>
    static RSAParameters ParsePrivateKeyBlob(Cursor cursor)
    {
        Header2 header;
        RsaPrivateKey keyData;
        RSAParameters parameters;

        try
        {
            header = Header2.dki(ref cursor);
            if (header.Low != 7 || header.High != 2 || header.Flags != 0)
                throw new CryptographicException(Res.i0072);
            keyData = RsaPrivateKey.prq(ref cursor);
            if (keyData.prg != 843141970u)
                throw new CryptographicException(Res.i0097);
            parameters = new RSAParameters
            {
                Exponent = TrimLeadingZeros(BigEndianBitConverter.GetBytes(keyData.pri)),
                Modulus = ReverseBytes(keyData.prj),
                P = ReverseBytes(keyData.prk),
                Q = ReverseBytes(keyData.prl),
                DP = ReverseBytes(keyData.prm),
                DQ = ReverseBytes(keyData.prn),
                InverseQ = ReverseBytes(keyData.pro),
                D = ReverseBytes(keyData.prp)
            };
            return parameters;
        }
        catch (Exception ex)
        {
            throw new CryptographicException(Res.i0073, ex);
        }
    }

    /// <summary>
    /// Returns a copy starting at the first non-zero byte; an empty or all-zero input returns null,
    /// not an empty array.
    /// </summary>
    static byte[] TrimLeadingZeros(byte[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            if (data[i] != 0)
            {
                var r = new byte[data.Length - i];
                Buffer.BlockCopy(data, i, r, 0, r.Length);
                return r;
            }
        }

        return null!;
    }

    /// <summary>
    /// Returns the publisher public key bytes and name from the signer metadata; it throws when
    /// soh() is false or either handle is nil.
    /// </summary>
    static (byte[], string?) GetPublisherInfo(AssemblyContext context)
    {
        if (!context.soh())
            throw new ArgumentException(Res.i0090);

        SignerMetadata metadata = context.aapv();
        AlgorithmIdentifier publicKey = metadata.xql();
        NameValue name = metadata.xqk();

        if (publicKey.ypi() || name.aaea())
            throw new ArgumentException(Res.i0090);

        return (
            context.soc(publicKey),
            context.soc(name)
        );
    }

    /// <summary>
    /// Checks whether rsa is the key a signature blob describes by rebuilding the blob from rsa
    /// with the blob's own digest algorithm and comparing bytes. Delay signing skips the check; the
    /// standard key passes with AllowStandardKey and is otherwise compared as StandardKey.kik.
    /// </summary>
    bool VerifySignatureBlob(byte[] signature, RSA rsa, SignOptions options)
    {
        if (rsa == null)
            throw new ArgumentNullException(nameof(rsa));

        if ((options & SignOptions.DelaySign) != 0)
            return true;

        if (ArrayEqualityComparer.Equals(signature, StandardKey.kii))
        {
            if ((options & SignOptions.AllowStandardKey) != 0)
                return true;

            signature = StandardKey.kik;
        }

        var cursor = Cursor.jez(signature);
        var header = SignatureHeader.qyk(ref cursor);
        byte[] expected = this.BuildSignatureBlob(rsa, header.qyi);

        return ArrayEqualityComparer.Equals(signature, expected);
    }

    /// <summary>
    /// A verified counter key takes precedence over the publisher key.
    /// </summary>
    static byte[] GetSignatureBytes(AssemblyContext context)
    {
        var publicKey = GetPublisherInfo(context).Item1;
        if (TryGetCounterSignature(context, publicKey, out byte[]? counterKey))
            return counterKey;
        return publicKey;
    }

    /// <summary>
    /// Finds the first attribute whose parent type name equals the fixed string below and whose
    /// value holds two hex strings: a counter key and a signature over it. It returns true only
    /// when the key parses as a signature header and the signature verifies against publicKey. A
    /// malformed value returns false; an unparsable key throws.
    /// </summary>
    static bool TryGetCounterSignature(AssemblyContext context, byte[] publicKey, [NotNullWhen(true)] out byte[]? counterKey)
    {
        if (context == null)
            throw new ArgumentNullException(nameof(context));

        counterKey = null;

        if (!context.soh())
            return false;

        foreach (SignerAttribute handle in context.aapv().xqm())
        {
            // Nil attribute handles are skipped.
            if (handle.iwv())
                continue;

            SignedItem attribute = context.soc(handle);

            AlgorithmIdentifier value = attribute.yzf();
            if (!value.ypi() && TryGetSubjectName(context, attribute.yze(), out string? typeName)
                && typeName == "1.3.6.1.4.1.311.10.1")
            {
                string? keyText;
                string? signatureText;

                try
                {
                    var cursor = context.aaqf(attribute.yzf());
                    // The value must start with a 16-bit word equal to 1, followed by the two
                    // strings; shorter values are rejected.
                    if (cursor.jfb() < 2 || cursor.ydk() != 1)
                        return false;

                    keyText = AsnReader.yoh(ref cursor);
                    if (string.IsNullOrEmpty(keyText))
                        return false;

                    signatureText = AsnReader.yoh(ref cursor);
                    if (string.IsNullOrEmpty(signatureText))
                        return false;
                }
                catch
                {
                    return false;
                }

                counterKey = FromHexString(keyText);

                if (!TryParseSignatureHeader(counterKey, out SignatureHeader _))
                    throw new Exception(Res.i0027);

                var counterSignature = FromHexString(signatureText);
                // The counter key is signed with the publisher key, so the publisher vouches for
                // the substitute key.
                if (!VerifyHashSignature(counterKey, publicKey, counterSignature))
                    return false;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Verifies a signature over data with the key inside key, a serialized signature header;
    /// StandardKey.kii maps to kik. The signature array is reversed in place, so the caller's array
    /// changes, and a header with a Default digest makes GetHashAlgorithmName throw.
    /// </summary>
    static bool VerifyHashSignature(byte[] data, byte[] key, byte[] signature)
    {
        if (ArrayEqualityComparer.Equals(key, StandardKey.kii))
            key = StandardKey.kik;

        if (!TryParseSignatureHeader(key, out SignatureHeader header))
            return false;

        var cursor = Cursor.jez(header.qyj);
        var parameters = ParseKeyBlob(ref cursor);
        Array.Reverse(signature);

        using var rsa = CreateRsa(parameters);

        return rsa.VerifyData(data, signature, GetHashAlgorithmName(header.qyi), GetSignaturePadding(header.qyh));
    }

    /// <summary>
    /// Only key algorithm 9216 is known and maps to PKCS#1 padding; any other value throws.
    /// </summary>
    static RSASignaturePadding GetSignaturePadding(int keyAlgorithm)
    {
        return keyAlgorithm switch
        {
            9216 => RSASignaturePadding.Pkcs1,
            _ => throw new ArgumentOutOfRangeException(nameof(keyAlgorithm))
        };
    }

    /// <summary>
    /// Produces uppercase hex, two characters per byte: {0x0A, 0xFF} gives "0AFF".
    /// </summary>
    static string ToHexString(byte[]? data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));
        if (data.Length == 0)
            return string.Empty;

        var cs = new char[data.Length * 2];

        int i = 0;
        for (int x = 0; x < cs.Length; x += 2)
        {
            byte value = data[i++];
            cs[x] = IntToHexChar(value / 16);
            cs[x + 1] = IntToHexChar(value % 16);
        }

        return new string(cs);
    }

    /// <summary>
    /// Odd-length text throws; each pair of characters becomes one byte, high digit first, so
    /// "0aFF" gives {0x0A, 0xFF}.
    /// </summary>
    static byte[] FromHexString(string? text)
    {
        if (text == null)
            throw new ArgumentNullException(nameof(text));
        if ((text.Length % 2) == 1)
            throw new ArgumentException(Res.i0051, Res.i0009);

        var result = new byte[text.Length / 2];
        for (int x = 0; x < text.Length / 2; x++)
            result[x] = (byte)((HexCharToInt(text[x * 2]) << 4) + HexCharToInt(text[x * 2 + 1]));

        return result;
    }

    static int HexCharToInt(char c)
    {
        // Subtracts '0' for characters below ':', '7' (55) for those below 'a' so 'A' gives 10,
        // and 'W' (87) otherwise so 'a' gives 10.
        return c - (c < ':' ? '0' : c < 'a' ? '7' : 'W');
    }

    /// <summary>
    /// Values 10–15 map to 'A'–'F' and smaller values to digits.
    /// </summary>
    static char IntToHexChar(int value)
    {
        if (value >= 10)
            return (char)(value - 10 + 'A');
        return (char)(value + '0');
    }

    /// <summary>
    /// Resolves a MemberRef or MethodDef token to the name of its parent type. A MemberRef's parent
    /// may be a TypeRef or a TypeDef, and a MethodDef uses its declaring type. Other token kinds, a
    /// nil declaring type and an empty type name give false.
    /// </summary>
    static bool TryGetSubjectName(AssemblyContext context, LongToken token, [NotNullWhen(true)] out string? name)
    {
        name = null;

        switch (token.ymu())
        {
            case AttributeTarget.MemberRef:
                {
                    LongToken parent = context.soc((SignatureCommon)token).zcx();
                    switch (parent.ymu())
                    {
                        case AttributeTarget.TypeRef:
                            {
                                var typeReference = context.soc((SubjectReference)parent);
                                name = FormatName(typeReference.ibt(), typeReference.xud());
                                return name != null;
                            }

                        case AttributeTarget.TypeDef:
                            {
                                var typeDefinition = context.soc((AttributeReference)parent);
                                name = FormatName(typeDefinition.dew(), typeDefinition.wwb());
                                return name != null;
                            }

                        default: return false;
                    }
                }

            case AttributeTarget.MethodDef:
                {
                    var declaringType = context.soc((SignatureReference)token).xjx();
                    if (declaringType.mnm())
                        return false;

                    var typeDefinition = context.soc(declaringType);
                    name = FormatName(typeDefinition.dew(), typeDefinition.wwb());
                    return name != null;
                }

            default: return false;
        }

        // Joins namespace and name with '/': "A.B" and "C" give "A.B/C". An empty namespace gives
        // just the type name, and an empty type name gives null.
        string? FormatName(NameValue namespaceHandle, NameValue nameHandle)
        {
            string? namespaceName = !namespaceHandle.aaea() ? context.soc(namespaceHandle) : null;
            string? typeName = !nameHandle.aaea() ? context.soc(nameHandle) : null;

            if (string.IsNullOrEmpty(typeName))
                return null;

            return string.IsNullOrEmpty(namespaceName) ? typeName : namespaceName + '/' + typeName;
        }
    }

    /// <summary>
    /// A null list allows everyone; otherwise Environment.UserDomainName and UserName joined by a
    /// backslash must equal an entry, ignoring case.
    /// </summary>
    static bool IsCurrentUserAllowed(IEnumerable<string>? users)
    {
        if (users == null)
            return true;

        string userIdentity = Environment.UserDomainName + '\\' + Environment.UserName;
        return users.Any(x => string.Equals(userIdentity, x, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Looks up a key store entry for assemblyName, a comma and the uppercase hex public key token.
    /// A case-insensitive exact match wins at once. Otherwise it takes the last entry starting with
    /// Res.i0092 whose text from index 2 starts with the token, or else the first entry equal to
    /// Res.i0091. The chosen entry must allow the current user, or null is returned.
    /// </summary>
    CertificateEntry? FindMatchingEntry(string? assemblyName, byte[] publicKey)
    {
        IEnumerable<CertificateEntry>? entries = GetKeyStore().aayb();
        if (entries == null)
            return null;

        string publicKeyToken = ToHexString(ComputePublicKeyToken(publicKey));

        var builder = new StringBuilder();
        // A null assemblyName appends nothing, leaving just the comma and token.
        builder.Append(assemblyName);
        builder.Append(',');
        builder.Append(publicKeyToken);
        string entryKey = builder.ToString();

        CertificateEntry? fallback = null;

        foreach (var entry in entries)
        {
            // An exact match that denies the current user returns null rather than falling back.
            if (string.Equals(entryKey, entry.xaa(), StringComparison.OrdinalIgnoreCase))
                return IsCurrentUserAllowed(entry.wjp) ? entry : null;

            if (string.Equals(Res.i0091, entry.xaa(), StringComparison.Ordinal))
            {
                if (fallback == null)
                    fallback = entry;
            }
            else if (entry.xaa().StartsWith(Res.i0092, StringComparison.Ordinal) &&
                     string.Compare(entry.xaa(), 2, publicKeyToken, 0, publicKeyToken.Length, StringComparison.OrdinalIgnoreCase) == 0)
            {
                fallback = entry;
            }
        }

        if (fallback != null)
            return IsCurrentUserAllowed(fallback.wjp) ? fallback : null;

        return null;
    }

    /// <summary>
    /// With no entry list every key is allowed. Once any entry names publicKey, the key is allowed
    /// only if keyBytes equals one of that entry's listed keys; a public key no entry names stays
    /// allowed.
    /// </summary>
    bool IsKeyAllowed(byte[] publicKey, byte[]? keyBytes)
    {
        bool found = false;

        IEnumerable<KeyEntry>? entries = GetKeyStore().aayc();
        if (entries == null)
            return true;

        foreach (var entry in entries)
        {
            if (ArrayEqualityComparer.Equals(entry.xyq(), publicKey))
            {
                found = true;
                if (keyBytes != null && entry.xyr() != null &&
                    entry.xyr().Any(x => ArrayEqualityComparer.Equals(x, keyBytes)))
                {
                    return true;
                }
            }
        }

        return !found;
    }

    /// <summary>
    /// Copies the first rcf() bytes found at the directory address; a zero address or size, or
    /// fewer bytes available than the size, throws.
    /// </summary>
    static byte[] ReadSignatureBytes(SignedFileReader reader)
    {
        var directory = reader.aaer().zom()?.pis() ?? default;
        if (directory.rce() == 0 || directory.rcf() == 0)
            throw new ArgumentException(Res.i0093);

        ByteSegment data = reader.aaey(directory.rce());
        if (data.Length < directory.rcf())
            throw new ArgumentException(Res.i0094);

        return data.Slice(0, directory.rcf()).ToArray();
    }

    /// <summary>
    /// Picks a key header from the publisher key (StandardKey.kii becomes kik) or a verified
    /// counter key, and consults the key store unless ignoreKeyStore is set. It then hashes the
    /// file exactly as WriteSignedDigest does and checks the reversed stored signature with that
    /// header's key.
    /// </summary>
    public bool VerifyFile(string path, bool ignoreKeyStore)
    {
        using var stream = File.OpenRead(path);
        using var reader = new SignedFileReader(stream);

        AssemblyContext context = SignatureParser.prv(reader);
        var publisher = GetPublisherInfo(context);
        byte[] publicKey = publisher.Item1;
        string? assemblyName = publisher.Item2;

        bool isStandardKey = ArrayEqualityComparer.Equals(StandardKey.kii, publicKey);
        byte[] signatureKey = isStandardKey ? StandardKey.kik : publicKey;

        if (TryGetCounterSignature(context, publicKey, out byte[]? counterKey))
            signatureKey = counterKey;

        var headerCursor = Cursor.jez(signatureKey);
        SignatureHeader header = SignatureHeader.qyk(ref headerCursor);

        CertificateEntry? entry;
        try
        {
            // A failing lookup is treated the same as finding no entry.
            entry = this.FindMatchingEntry(assemblyName, publicKey);
        }
        catch
        {
            entry = null;
        }

        if (!ignoreKeyStore)
        {
            // For a file without StrongNameSigned that has a matching entry, an empty wjq makes
            // the file count as verified with no signature check. A non-empty wjq is read as hex
            // and replaces the key header.
            if (((reader.aaer().zom()?.zra() ?? 0) & PeFlags.StrongNameSigned) == 0 && entry != null)
            {
                if (!string.IsNullOrEmpty(entry.wjq))
                {
                    byte[]? replacementKey = null;
                    try
                    {
                        replacementKey = FromHexString(entry.wjq);
                    }
                    catch
                    {
                    }

                    // The replacement keeps the original header's digest algorithm; unreadable hex
                    // or a standard publisher key leaves the header unchanged.
                    if (replacementKey != null && !isStandardKey)
                    {
                        var replacementCursor = Cursor.jez(replacementKey);
                        var replacementHeader = SignatureHeader.qyk(ref replacementCursor);
                        replacementHeader.qyi = header.qyi;
                        header = replacementHeader;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        // The standard key skips the allow list; counterKey is null when no counter signature was
        // found, so listed keys are then refused.
        if (!isStandardKey && !this.IsKeyAllowed(publicKey, counterKey))
            return false;

        DigestAlgorithm digestAlgorithm = header.qyi;
        int keyAlgorithm = header.qyh;
        // Header defaults: a Default digest becomes Sha1 and a key algorithm of 0 becomes 9216.
        if (digestAlgorithm == DigestAlgorithm.Default)
            digestAlgorithm = DigestAlgorithm.Sha1;
        if (keyAlgorithm == 0)
            keyAlgorithm = 9216;

        byte[] hash;
        using (var source = CreateStreamRange(stream))
        {
            var layout = reader.aaer();
            // Uses the same segments around the signature slot as signing, so the slot's contents
            // do not affect the hash.
            var segments = EnumerateHashSegments(new ByteSegment(source.iwt()), layout, GetSignatureLocation(layout));

            using var hashAlgorithm = CreateHashAlgorithm(digestAlgorithm);
            hash = ComputeHashOfSegments(segments, hashAlgorithm);
        }

        byte[] signature = ReadSignatureBytes(reader);
        if (signature == null || signature.Length == 0)
            return false;

        // Undoes the reversal WriteSignedDigest applied before writing.
        Array.Reverse(signature);

        var keyCursor = Cursor.jez(header.qyj);
        using var rsa = CreateRsa(ParseKeyBlob(ref keyCursor));

        return rsa.VerifyHash(hash, signature, GetHashAlgorithmName(digestAlgorithm), GetSignaturePadding(keyAlgorithm));
    }

    /// <summary>
    /// Adds with the carry out of 16 bits folded back in: 0xFFFF + 0x0002 = 0x10001 gives 1 +
    /// 0x0001 = 0x0002. The result stays within 16 bits when sum does.
    /// </summary>
    internal static uint AddChecksumWord(uint sum, ushort value)
    {
        uint t = sum + value;
        return (t >> 16) + (ushort)t;
    }

    /// <summary>
    /// Reverses in place and returns the same array, so the input itself is changed.
    /// </summary>
    internal static byte[] ReverseBytes(byte[] value)
    {
        Array.Reverse(value);
        return value;
    }

    sealed partial record SignatureRecord(int Position, byte[] Payload);
}
