/*
 * Finds the external file or named entry that an analyzed assembly needs and passes it, with a
 * key, to m_AddEntry for each entry path. CompactStringCodec packs identifier text into one- and
 * two-byte codes, and ProductNames and PassContext are small holders. The locator's calls run in
 * order: SetPaths and ExtractEmbeddedSettings supply candidates, Analyze sets IsEnabled from the
 * assembly identity, Resolve settles PrimaryPath or SecondaryPath, and MatchAll and the Get
 * methods then read that result. An external tool started by m_RunTool copies files, exports the
 * named entry and prints the marker text that auto-detection and GetHash use. Copies go to
 * temporary files from a cache session that Dispose releases, and the image, hash and feature flag
 * are cached behind a lock on the instance.
 */
using Talrono.Evsatia.NET.Deployment;
using Talrono.FX;
using Talrono.FX.Data.Encoding;
using Talrono.FX.Diagnostics;
using Talrono.FX.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

[Export(typeof(IPathMatcher))]
[Export]
sealed partial class ProtectedAssemblyLocator : IPathMatcher, IDisposable
{
    string m_AssemblyName;
    /// <summary>
    /// Value read from the assembly's items by ExtractEmbeddedSettings; Resolve uses it only when
    /// neither SetPaths nor the project settings gave a path.
    /// </summary>
    string m_EmbeddedPath;
    /// <summary>
    /// Fallback to m_EmbeddedPath; Resolve turns it into SecondaryPath only when m_EmbeddedPath is
    /// null or empty.
    /// </summary>
    string m_EmbeddedName;
    /// <summary>
    /// Set by Resolve when SetPaths gave a path; it makes m_ComputeHash read the marker from a copy
    /// of the file instead of taking the assembly host's own bytes.
    /// </summary>
    bool m_ExplicitlyConfigured;
    readonly Lazy<ResultCollector> m_SettingsLoader;
    readonly Lazy<IRecord2> m_ProjectLoader;
    [Import]
    Lazy<RuntimeLocator> m_RuntimeLocator;
    readonly Lazy<IProductDeploymentService> m_DeploymentService;
    string m_PrimaryPath;
    /// <summary>
    /// Flag from the project settings that goes along with PrimaryPath; it feeds IsPrimaryShared.
    /// </summary>
    bool m_IsPrimaryGlobal;
    string m_SecondaryPath;
    byte[] m_Image;
    /// <summary>
    /// Path of the temporary copy made by m_CreateCopy, which stores string.Empty when there was
    /// nothing to copy.
    /// </summary>
    string m_CopyPath;
    /// <summary>
    /// Created on first use of CacheSession; it owns the temporary copy files and is released by
    /// Dispose.
    /// </summary>
    ICacheSession m_CacheSession;
    readonly Lazy<HelperFactory> m_ToolFactory;
    /// <summary>
    /// Null until IsFeatureIncluded first runs m_ComputeFeatureIncluded.
    /// </summary>
    bool? m_IsFeatureIncluded;
    byte[] m_Hash;
    readonly Lazy<IDependencyHost> m_Assembly;

    /// <summary>
    /// Setting the field to null makes a second call do nothing; a later CacheSession access would
    /// open a new session.
    /// </summary>
    public void Dispose()
    {
        if (m_CacheSession != null)
        {
            m_CacheSession.Dispose();
            m_CacheSession = null;
        }
    }

    /// <summary>
    /// The conflict check runs after both assignments, so when it throws, both properties already
    /// hold the new values.
    /// </summary>
    public void SetPaths(string primaryPath, string secondaryPath)
    {
        PrimaryPath = primaryPath;
        SecondaryPath = secondaryPath;

        bool hasPrimary = PrimaryPath != null;
        bool hasSecondary = SecondaryPath != null;
        if (hasPrimary & hasSecondary)
            throw new Exception(StringTable4.airm(-662112351));
    }

    /// <summary>
    /// IsEnabled ends up true only if the assembly identity can be read and its bcws array has at
    /// least one element.
    /// </summary>
    public void Analyze(string assemblyPath)
    {
        if (assemblyPath == null)
            throw new ArgumentNullException(nameof(assemblyPath));

        m_AssemblyName = Path.GetFileName(assemblyPath);

        AssemblyIdentity5 identity;
        try
        {
            identity = AssemblyReader.bgbc(assemblyPath);
        }
        catch (BadImageFormatException)
        {
            if (assemblyPath.EndsWith(StringTable4.airm(-662466851), StringComparison.OrdinalIgnoreCase))
                identity = null;
            else
                throw;
        }

        IsEnabled = identity is not null && identity.bcws.Length > 0;
    }

    /// <summary>
    /// Run it before Resolve, because Resolve reads the two fields it fills. Each pass takes the
    /// first entry's adud value of the first item whose source ExtraInfo matches a given string,
    /// then removes that item. If no item matches, the field keeps its earlier value.
    /// </summary>
    public void ExtractEmbeddedSettings()
    {
        ServiceContext2 context = AssemblyLazy.Value.__n4a74d7b1482c856994ec98af();
        foreach (ItemContainer item in context.HasItems())
        {
            if (!((NamedElement)item.GetSource()).ExtraInfo.bkdu().Equals(StringTable4.airm(-662116231), StringComparison.InvariantCulture))
                continue;

            m_EmbeddedPath = (string)item.EnsureEntries()[0].adud;

            // The loop exits right after the removal, so the enumeration never goes on over the
            // changed collection.
            context.HasItems().Remove(item);

            break;
        }
        foreach (ItemContainer item in context.HasItems())
        {
            if (((NamedElement)item.GetSource()).ExtraInfo.bkdu().Equals(StringTable4.airm(-662116312), StringComparison.InvariantCulture))
            {
                m_EmbeddedName = (string)item.EnsureEntries()[0].adud;

                context.HasItems().Remove(item);

                return;
            }
        }
    }

    public bool IsEnabled { get; private set; }

    bool m_HasPaths()
    {
        if (PrimaryPath != null)
            return true;
        return SecondaryPath != null;
    }

    /// <summary>
    /// Gives back the path only if the file exists; any exception is treated the same as a missing
    /// file.
    /// </summary>
    static string m_ResolveExistingFile(string path)
    {
        try
        {
            if (File.Exists(path))
                return path;
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Resolve does nothing unless Analyze set IsEnabled. Candidates are tried in this order: paths
    /// from SetPaths, then project settings, then the embedded path, then the embedded name, and
    /// last auto-detection. The runtime locator still runs even when SetPaths gave the paths.
    /// </summary>
    public void Resolve()
    {
        if (IsEnabled)
        {
            if (m_HasPaths())
            {
                m_ExplicitlyConfigured = true;
            }
            else
            {
                IRecord2 project = ProjectLoader.Value;
                // The project value is used only when TryGetSettings succeeds and also reports
                // found.
                if (project.TryGetSettings(out bool found, out string configuredPath, out bool global))
                {
                    if (found)
                    {
                        PrimaryPath = configuredPath;
                        m_IsPrimaryGlobal = global;
                    }
                }
                if (!m_HasPaths())
                {
                    ResultCollector collector = SettingsLoader.Value;
                    string embeddedPath = m_EmbeddedPath;
                    string embeddedName = m_EmbeddedName;
                    // A non-empty embedded path that matches no file leaves both paths null; the
                    // embedded name is not tried then.
                    if (!string.IsNullOrEmpty(embeddedPath))
                    {
                        string resolvedPath = null;
                        string projectPath = project.Tag;
                        // A relative path is tried first next to the project file. For example, a
                        // project at C:\p\a.proj and an embedded path sub\f give C:\p\sub\f.
                        if (resolvedPath == null && projectPath != null && !Path.IsPathRooted(embeddedPath))
                        {
                            resolvedPath = m_ResolveExistingFile(Path.Combine(Path.GetDirectoryName(projectPath), embeddedPath));
                        }
                        // Second, the relative path is tried in the directory of the path returned
                        // by collector.txm().
                        if (resolvedPath == null && !Path.IsPathRooted(embeddedPath))
                        {
                            resolvedPath = m_ResolveExistingFile(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(collector.txm())), embeddedPath));
                        }
                        // Last, the path is tried as given, which covers rooted paths and paths
                        // relative to the current directory.
                        if (resolvedPath == null)
                        {
                            resolvedPath = m_ResolveExistingFile(embeddedPath);
                        }
                        if (resolvedPath != null)
                        {
                            PrimaryPath = Path.GetFullPath(resolvedPath);
                        }
                    }
                    else if (!string.IsNullOrEmpty(embeddedName))
                    {
                        SecondaryPath = embeddedName;
                    }
                }
            }
            // It may move a resolved PrimaryPath over to SecondaryPath, so it must come before the
            // m_HasPaths check and the direct-access test.
            m_ResolveRuntime();
            if (!m_HasPaths())
            {
                // m_AutoDetect sets IsPrimaryDirect itself when it finds a file, so the access
                // test below is skipped.
                m_AutoDetect();
                return;
            }
            if (PrimaryPath != null)
            {
                IsPrimaryDirect = m_IsDirectlyAccessible(PrimaryPath);
            }
        }
    }

    [Import]
    public required Lazy<ResultCollector> SettingsLoader { private get => m_SettingsLoader; init => m_SettingsLoader = value; }

    [Import]
    public required Lazy<IRecord2> ProjectLoader { private get => m_ProjectLoader; init => m_ProjectLoader = value; }

    /// <summary>
    /// Lowercase base-16 text, so {0xAB, 0x01} gives "ab01"; m_AutoDetect compares it with the
    /// tool's marker using a case-sensitive ==.
    /// </summary>
    static string m_FormatHash(ReadOnlySpan<byte> hash)
    {
        return Base16.GetString(hash, DataEncodingOptions.Lowercase);
    }

    /// <summary>
    /// Looks through files next to the host's path for one whose marker equals the host's expected
    /// hash. A match that can't be copied directly wins at once and stops the search. A directly
    /// copyable match is kept only while nothing better turns up, so it can still be replaced by a
    /// later non-direct match.
    /// </summary>
    bool m_AutoDetect()
    {
        IDependencyHost host = AssemblyLazy.Value;
        ReadOnlySpan<byte> expectedHash = host.__n4a74d7b1482c856994ec98af().__n3a23eb625372031f429479f9();
        // With no expected hash there is nothing to compare, so the search is skipped.
        if (expectedHash.IsEmpty)
            return false;
        string expectedMarker = m_FormatHash(expectedHash);

        string directoryPath = Path.GetDirectoryName(host.__n4a74d7b1482c856994ec98af());
        string foundPath = null;
        bool foundDirect = false;
        foreach (string file in Directory.EnumerateFiles(directoryPath, StringTable4.airm(-662116129)))
        {
            string marker = m_ReadMarkerOfCopy(file, out bool direct);
            if (marker != null && marker == expectedMarker)
            {
                if (direct)
                {
                    if (foundPath == null)
                    {
                        foundPath = file;
                        foundDirect = true;
                    }
                }
                else
                {
                    foundPath = file;
                    foundDirect = false;
                    break;
                }
            }
        }
        if (foundPath != null)
        {
            PrimaryPath = foundPath;
            IsPrimaryDirect = foundDirect;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs the tool on the file and scans its output line by line. A line that starts with the
    /// prefix (ignoring case) gives its trimmed rest, and an empty rest is skipped. Any other line
    /// is tried against the regex, whose named group is returned. Running out of output gives null.
    /// </summary>
    string m_ReadMarker(string exePath)
    {
        if (!File.Exists(exePath))
            return null;

        StringReader sr = new StringReader(m_RunTool(CommandLine.Build(StringTable4.airm(-662116117), exePath)));
        while (true)
        {
            string line = sr.ReadLine();
            if (line == null)
                return null;

            string markerPrefix = StringTable4.airm(-662116126);
            if (line.StartsWith(markerPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                ReadOnlySpan<char> hash = line.AsSpan(markerPrefix.Length);
                hash = hash.Trim();
                if (hash.Length == 0)
                    continue;
                return hash.ToString();
            }

            var match = Regex.Match(line, StringTable4.airm(-662116209), RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
            if (match.Success)
                return match.Groups[StringTable4.airm(-662413083)].Value;
        }
    }

    /// <summary>
    /// direct tells the caller which route was taken. A directly accessible file is copied with
    /// overwrite; otherwise the tool writes the source out to the destination.
    /// </summary>
    void m_CopyFile(string sourcePath, string destinationPath, out bool direct)
    {
        direct = m_IsDirectlyAccessible(sourcePath);
        if (direct)
        {
            File.Copy(sourcePath, destinationPath, true);
            return;
        }

        CommandLineBuilder sb = new CommandLineBuilder()
            .AppendArgument(StringTable4.airm(-662116180))
            .AppendFileName(sourcePath)
            .AppendFileName(destinationPath);

        m_RunTool(sb.ToString());
    }

    /// <summary>
    /// The session is disposed when reading ends, which scopes the temporary copy to this one
    /// check. Any failure other than a control-flow exception counts as no marker and not direct.
    /// </summary>
    string m_ReadMarkerOfCopy(string sourcePath, out bool direct)
    {
        try
        {
            using (ICacheSession session = ToolFactoryLazy.Value.__nc39eae733e10188c8066a6fd())
            {
                string tempPath = session.__n8fd406a0d0b83abe753571d4(StringTable4.airm(-662116165));
                m_CopyFile(sourcePath, tempPath, out direct);
                return m_ReadMarker(tempPath);
            }
        }
        catch (Exception ex) when (!ex.IsControlFlowException())
        {
            direct = false;
            return null;
        }
    }

    /// <summary>
    /// PrimaryPath may be null here. When the locator resolves a path, it becomes SecondaryPath and
    /// PrimaryPath is cleared, so later steps see only the secondary form.
    /// </summary>
    bool m_ResolveRuntime()
    {
        string resolvedPath = m_RuntimeLocator.Value.ResolveAssemblyPath(PrimaryPath);
        if (resolvedPath != null)
        {
            SecondaryPath = resolvedPath;
            PrimaryPath = null;
            return true;
        }
        return false;
    }

    string m_RunTool(string args)
    {
        var set = DeploymentServiceLazy.Value;
        // A pending setup instance is preferred over the current one when choosing which product
        // executable to run.
        var si = set.FutureSetupInstance ?? set.CurrentSetupInstance;
        // Every tool call gets the same leading argument in front of args. The returned output is
        // what m_ReadMarker parses.
        return ProcessRunner.RunProcess(si.ResolvePath(si.ProductPath), StringTable4.airm(-662116176) + args, true, null, null, null, null, null, null);
    }

    [Import]
    public required Lazy<IProductDeploymentService> DeploymentServiceLazy { private get => m_DeploymentService; init => m_DeploymentService = value; }

    void m_AddEntries(IEnumerable<string> entryPaths, string key, string value)
    {
        foreach (var entryPath in entryPaths)
        {
            m_AddEntry(entryPath, key, value);
        }
    }

    /// <summary>
    /// Entries are added only when the flag that applies to the mode is false: IsPrimaryDirect for
    /// Local modes, IsPrimaryShared otherwise. For example, mode None with a non-global, non-direct
    /// primary adds PrimaryPath, while a direct primary adds nothing.
    /// </summary>
    void m_AddEntries(IEnumerable<string> entryPaths, ProcessingMode mode)
    {
        if (!((mode & ProcessingMode.Local) != 0 ? IsPrimaryDirect : IsPrimaryShared))
            m_AddEntries(entryPaths, StringTable4.airm(-662116068), PrimaryPath);
    }

    void m_AddEntries(IEnumerable<string> entryPaths)
    {
        m_AddEntries(entryPaths, StringTable4.airm(-662116054), SecondaryPath);
    }

    /// <summary>
    /// PrimaryPath wins over SecondaryPath. The result is true whenever either path is set and
    /// IsEnabled holds, even if the mode check added no entries.
    /// </summary>
    public bool MatchAll(IEnumerable<string> entryPaths, ProcessingMode mode)
    {
        bool result = false;
        if (IsEnabled)
        {
            if (PrimaryPath != null)
            {
                m_AddEntries(entryPaths, mode);
                result = true;
            }
            else if (SecondaryPath != null)
            {
                m_AddEntries(entryPaths);
                result = true;
            }
        }
        return result;
    }

    public bool MatchAny(IEnumerable<string> entryPaths)
    {
        return MatchAll(entryPaths, ProcessingMode.None);
    }

    public bool MatchPath(string entryPath, ProcessingMode mode)
    {
        // Wraps the single path so it goes through the same code as the collection overloads.
        return MatchAll(new DeferredEnumerable<string>(entryPath), mode);
    }

    public bool IsMatch(string entryPath)
    {
        return MatchPath(entryPath, ProcessingMode.None);
    }

    public string PrimaryPath
    {
        get
        {
            return m_PrimaryPath;
        }
        private set
        {
            m_PrimaryPath = Empty.Nullify(value);
        }
    }

    public bool IsPrimaryDirect { get; private set; }

    /// <summary>
    /// True when the project marked the path global or the file can be read directly.
    /// </summary>
    public bool IsPrimaryShared => m_IsPrimaryGlobal | IsPrimaryDirect;

    public string SecondaryPath
    {
        get
        {
            return m_SecondaryPath;
        }
        private set
        {
            m_SecondaryPath = Empty.Nullify(value);
        }
    }

    /// <summary>
    /// Has the tool export the entry named by SecondaryPath into destinationPath.
    /// </summary>
    void m_CopyBySecondary(string name, string destinationPath)
    {
        CommandLineBuilder sb = new CommandLineBuilder()
            .AppendArgument(StringTable4.airm(-662116057))
            .AppendArgument(name)
            .AppendFileName(destinationPath);

        m_RunTool(sb.ToString());
    }

    /// <summary>
    /// Double-checked locking on this instance. When GetCopyPath gives null, m_Image stays null, so
    /// each later call tries again.
    /// </summary>
    public byte[] GetImage()
    {
        if (m_Image == null)
        {
            bool acquiredLock = false;
            try
            {
                Monitor.Enter(this, ref acquiredLock);

                if (m_Image == null)
                {
                    string copyPath = GetCopyPath();
                    if (copyPath != null)
                        m_Image = File.ReadAllBytes(copyPath);
                }
            }
            finally
            {
                if (acquiredLock)
                    Monitor.Exit(this);
            }
        }
        return m_Image;
    }

    public string GetCopyPath()
    {
        // This instance and m_CopyPath are handed to the initializer together with m_CreateCopy.
        // Callers such as GetImage and m_ComputeHash test the result for null.
        return Empty.Nullify(LazyInitializerEx.EnsureInitialized(ref m_CopyPath, this, new Func<string>(m_CreateCopy)));
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    ICacheSession CacheSession
    {
        get
        {
            return LazyInitializerEx.EnsureInitialized(ref m_CacheSession, this, new Func<ICacheSession>(ToolFactoryLazy.Value.__nc39eae733e10188c8066a6fd));
        }
    }

    [Import]
    public required Lazy<HelperFactory> ToolFactoryLazy { private get => m_ToolFactory; init => m_ToolFactory = value; }

    /// <summary>
    /// The first call computes the flag under the lock, and later calls return the cached value.
    /// </summary>
    public bool IsFeatureIncluded()
    {
        bool acquiredLock = false;
        try
        {
            Monitor.Enter(this, ref acquiredLock);

            if (!m_IsFeatureIncluded.HasValue)
                m_IsFeatureIncluded = m_ComputeFeatureIncluded();

            return m_IsFeatureIncluded.Value;
        }
        finally
        {
            if (acquiredLock)
                Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Any attribute whose Feature matches and whose Exclude is set gives false. Matching
    /// attributes without Exclude are skipped, and with no exclusion the result is true.
    /// </summary>
    bool m_ComputeFeatureIncluded()
    {
        foreach (ObfuscationAttribute attribute in AssemblyLazy.Value.__n4a74d7b1482c856994ec98af())
        {
            if (attribute.Feature != StringTable4.airm(-662116035))
                continue;
            if (attribute.Exclude)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Null while disabled. Otherwise it is computed once under the lock on this instance.
    /// </summary>
    public byte[] GetHash()
    {
        if (!IsEnabled)
            return null;

        if (m_Hash == null)
        {
            bool acquiredLock = false;
            try
            {
                Monitor.Enter(this, ref acquiredLock);

                if (m_Hash == null)
                    m_Hash = m_ComputeHash();
            }
            finally
            {
                if (acquiredLock)
                    Monitor.Exit(this);
            }
        }

        return Empty.Nullify(m_Hash);
    }

    /// <summary>
    /// A path set through SetPaths gets its hash from the marker of its copy. Without such a path,
    /// or when no marker is found, the host's own bytes are returned as a new array.
    /// </summary>
    byte[] m_ComputeHash()
    {
        if (m_ExplicitlyConfigured)
        {
            string copyPath = GetCopyPath();
            if (copyPath != null)
            {
                string marker = m_ReadMarker(copyPath);
                if (marker != null)
                    return m_ParseHex(marker);
            }
        }
        return AssemblyLazy.Value.__n4a74d7b1482c856994ec98af().__n3a23eb625372031f429479f9().ToArray();
    }

    [Import]
    public required Lazy<IDependencyHost> AssemblyLazy { private get => m_Assembly; init => m_Assembly = value; }

    /// <summary>
    /// Each pair of hex digits gives one byte, so "ab01" gives {0xAB, 0x01}.
    /// </summary>
    static byte[] m_ParseHex(string text)
    {
        int length = text.Length;
        byte[] result = new byte[length >> 1];
        int i = 0;
        int j = 0;
        while (i < length)
        {
            result[j] = Convert.ToByte(text.Substring(i, 2), 16);
            i += 2;
            j++;
        }
        return result;
    }

    /// <summary>
    /// The temporary file comes from the shared CacheSession, so it remains until Dispose releases
    /// the session. With neither path set, string.Empty is returned.
    /// </summary>
    string m_CreateCopy()
    {
        if (PrimaryPath != null)
        {
            string tempPath = CacheSession.__n8fd406a0d0b83abe753571d4(StringTable4.airm(-662116165));
            m_CopyFile(PrimaryPath, tempPath, out _);
            return tempPath;
        }
        if (SecondaryPath != null)
        {
            string tempPath = CacheSession.__n8fd406a0d0b83abe753571d4(StringTable4.airm(-662116165));
            m_CopyBySecondary(SecondaryPath, tempPath);
            return tempPath;
        }
        return string.Empty;
    }
}

/// <summary>
/// Codes below m_SymbolCount+1 stand for single characters of a fixed alphabet, and larger codes
/// stand for words from the table. Each code is written as one byte up to m_SingleByteLimit and as
/// two bytes above it.
/// </summary>
sealed class CompactStringCodec
{
    readonly int m_SymbolCount;
    readonly byte m_SingleByteLimit;
    readonly StringTable5 m_Table;
    static Dictionary<char, object> s_SupportedSymbols;
    /// <summary>
    /// Index 0 is never given to a symbol, so a character outside the alphabet maps to 0.
    /// </summary>
    readonly byte[] m_SymbolByIndex = new byte[256];
    readonly byte[] m_IndexBySymbol = new byte[256];

    public CompactStringCodec(StringTable5 table)
    {
        m_Table = table;

        // Sets how many byte values are kept as two-byte prefixes. For example, bjsr() = 1000
        // gives 1256*256/255 = 1260, then 1260>>8 = 4, plus 1 = 5, so m_SingleByteLimit is 251.
        long extendedRange = ((table.bjsr() + 256L) * 256L / 255L >> 8) + 1L;

        int symIndex = 1;
        string alphabet = StringTable4.airm(-662113375);
        for (int i = 0; i < alphabet.Length; i++)
        {
            byte sym = (byte)alphabet[i];
            m_IndexBySymbol[sym] = (byte)symIndex;
            m_SymbolByIndex[symIndex] = sym;
            symIndex++;
        }

        m_SymbolCount = symIndex - 1;
        // The checked cast throws OverflowException when the range exceeds 256.
        m_SingleByteLimit = checked((byte)(256L - extendedRange));
    }

    static StringTable5 m_LoadTable()
    {
        Type type = typeof(CompactStringCodec);
        // A missing resource throws InvalidOperationException instead of passing null to appz.
        using (Stream stream = ResourceLoader.ybz(type.Assembly, type, StringTable4.airm(-662113153)) ?? throw new InvalidOperationException(StringTable4.airm(-662113278)))
        {
            StringTable5 table = new StringTable5();
            table.appz(stream);
            return table;
        }
    }

    /// <summary>
    /// Null or empty input throws ArgumentException, and any character outside the alphabet throws
    /// NotSupportedException. Words found in the table are written as one code each, while other
    /// words are written one code per character.
    /// </summary>
    public byte[] Encode(string s)
    {
        if (string.IsNullOrEmpty(s))
            throw new ArgumentException(StringTable4.airm(-662113242), StringTable4.airm(-662113069));

        if (!IsSupported(s))
            throw new NotSupportedException(StringTable4.airm(-662113048));

        StringTable5 table = m_Table;
        IEnumerable<string> words = IdentifierWords.avxp(s);
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        foreach (string word in words)
        {
            int wordIndex = table.appy(word);
            if (wordIndex != -1)
            {
                m_WriteCode(writer, wordIndex + m_SymbolCount);
            }
            else
            {
                for (int i = 0; i < word.Length; i++)
                {
                    byte symbol = (byte)word[i];
                    byte symIndex = m_IndexBySymbol[symbol];
                    m_WriteCode(writer, symIndex);
                }
            }
        }
        return stream.ToArray();
    }

    /// <summary>
    /// Codes above the limit are shifted down by the limit before being split, so the two-byte
    /// range starts at 1. For example, with a limit of 251, code 300 becomes 49 and is written as
    /// 252, 49.
    /// </summary>
    void m_WriteCode(BinaryWriter writer, int code)
    {
        if (code <= m_SingleByteLimit)
        {
            writer.Write((byte)code);
            return;
        }
        code -= m_SingleByteLimit;
        m_SplitCode(code, out byte high, out byte low);
        writer.Write(high);
        writer.Write(low);
    }

    /// <summary>
    /// Undoes m_SplitCode. With a limit of 251, bytes 254, 90 give first = 2, then (2&lt;&lt;8|90)
    /// = 602, plus 251, minus 2, which is 851.
    /// </summary>
    int m_ReadCode(BinaryReader reader)
    {
        byte first = reader.ReadByte();
        if (first <= m_SingleByteLimit)
            return first;
        first -= (byte)(m_SingleByteLimit + 1);
        byte second = reader.ReadByte();
        return (first << 8 | second) + m_SingleByteLimit - first;
    }

    void m_SplitCode(int code, out byte high, out byte low)
    {
        // Adds one for every 255 values, so each prefix byte covers 255 codes. For example, 600
        // gives (600+2)>>8 = 2, so the code becomes 602, high = 2+252 = 254 and low = 90. The
        // checked cast throws when the prefix would pass 255.
        code += code + (code >> 8) >> 8;
        high = checked((byte)((code >> 8 & 255) + m_SingleByteLimit + 1));
        low = (byte)code;
    }

    /// <summary>
    /// Reads codes until the stream ends. Codes above m_SymbolCount are looked up through
    /// table.appy after m_SymbolCount is subtracted; the rest map back through m_SymbolByIndex.
    /// </summary>
    public string Decode(byte[] data)
    {
        using (MemoryStream stream = new MemoryStream(data, false))
        using (BinaryReader reader = new BinaryReader(stream))
        {
            StringTable5 table = m_Table;
            StringBuilder sb = new StringBuilder();
            while (stream.Position < stream.Length)
            {
                int code = m_ReadCode(reader);
                if (code > m_SymbolCount)
                {
                    code -= m_SymbolCount;
                    sb.Append(table.appy(code));
                }
                else
                {
                    sb.Append((char)m_SymbolByIndex[code]);
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Built once under a lock on the type and used only as a set; the null values carry nothing.
    /// </summary>
    static Dictionary<char, object> SupportedSymbols
    {
        get
        {
            if (s_SupportedSymbols == null)
            {
                Type type = typeof(CompactStringCodec);
                bool acquiredLock = false;
                try
                {
                    Monitor.Enter(type, ref acquiredLock);

                    if (s_SupportedSymbols == null)
                    {
                        var symbols = new Dictionary<char, object>(67);
                        string alphabet = StringTable4.airm(-662113375);
                        for (int i = 0; i < alphabet.Length; i++)
                            symbols[alphabet[i]] = null;
                        s_SupportedSymbols = symbols;
                    }
                }
                finally
                {
                    if (acquiredLock)
                        Monitor.Exit(type);
                }
            }

            return s_SupportedSymbols;
        }
    }

    /// <summary>
    /// An empty string counts as supported, so Encode rejects empty input before it gets here.
    /// </summary>
    public bool IsSupported(string s)
    {
        Dictionary<char, object> symbols = SupportedSymbols;
        for (int i = 0; i < s.Length; i++)
        {
            if (!symbols.ContainsKey(s[i]))
                return false;
        }

        return true;
    }
}

/// <summary>
/// Both names come from StringTable4 and are fetched again on every call.
/// </summary>
sealed class ProductNames
{
    public static string GetName()
    {
        return StringTable4.airm(-662112619);
    }

    public static string GetAlternateName()
    {
        return StringTable4.airm(-662112589);
    }
}

/// <summary>
/// The getters return the stored owner and list themselves, so changes made to the list through
/// GetContexts are seen by every holder of this context.
/// </summary>
sealed class PassContext : ContextBase
{
    PassOwner m_Owner;
    List<ContextBase> m_Contexts;

    public PassOwner GetOwner()
    {
        return m_Owner;
    }

    public void SetOwner(PassOwner owner)
    {
        m_Owner = owner;
    }

    public List<ContextBase> GetContexts()
    {
        return m_Contexts;
    }

    public void SetContexts(List<ContextBase> contexts)
    {
        m_Contexts = contexts;
    }
}
