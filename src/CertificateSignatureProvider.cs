/*
 * Signs files by running an external command named in a setting, and separately picks the first
 * preferred hash algorithm from a list. HasAtoms caches whether that setting is present. The
 * file-signing GetAtom then waits for write access to each file and dispatches them under a mode
 * parsed once from a second setting. Runs that are not parallel are serialized across instances by
 * a shared static lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Talrono.FX;
using Talrono.FX.Diagnostics;
using Talrono.FX.IO;
using Talrono.FX.Linq;
using Talrono.FX.Threading.Tasks;

[Export(typeof(IAtomSet))]
sealed partial class CertificateSignatureProvider : IAtomSet
{
    #region Service

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool? m_HasAtoms;

    static object? m_SyncRoot;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    SigningMode? m_SigningOptions;

    public HashAlgorithmKind GetAtom(IEnumerable<HashAlgorithmKind> algorithms) =>
        algorithms.FirstOrDefault(IsPreferredAlgorithm);

    public bool HasAtoms
    {
        get
        {
            // The first read computes and stores the flag; later reads return the stored value, so
            // later changes to the setting are not seen.
            lock (this)
                return m_HasAtoms ??= CheckEnvironmentEnabled();
        }
    }

    bool CheckEnvironmentEnabled() =>
        !string.IsNullOrEmpty(EnvironmentReader.GetValue(StringTable4.Get(-662115745)));

    public void GetAtom(IEnumerable<string> files)
    {
        if (!HasAtoms)
            return;

        // Files is enumerated by Any, the wait loop and dispatch, so it is wrapped once here.
        files = files.Memoize();
        if (!files.Any())
            return;

        try
        {
            var command = EnvironmentReader.GetValue(StringTable4.Get(-662115745));
            if (string.IsNullOrEmpty(command))
                return;

            var mode = GetSigningOptions();

            foreach (var i in files)
                FileSystem.WaitForFileWriteAccess(i);

            if ((mode & SigningMode.Parallel) != 0)
            {
                DispatchSigning(command, files, mode);
            }
            else
            {
                // Without Parallel, every signing run across all instances goes through one static
                // lock, created on first use.
                lock (LazyInitializer.EnsureInitialized(ref m_SyncRoot))
                    DispatchSigning(command, files, mode);
            }
        }
        catch (Exception e) when (!e.IsControlFlowException())
        {
            // Other failures, including an unknown mode token, are rethrown wrapped with a fixed
            // message; control-flow exceptions pass through unchanged.
            throw new Exception(StringTable4.Get(-662115731), e);
        }
    }

    SigningMode GetSigningOptions()
    {
        // The field is assigned only when parsing succeeds, so a bad value is parsed and rejected
        // again on each call.
        lock (this)
            return m_SigningOptions ??= ParseSigningOptions();
    }

    SigningMode ParseSigningOptions()
    {
        var value = EnvironmentReader.GetValue(StringTable4.Get(-662115832));
        // An unset or empty value means Parallel; a value of just "," has no tokens and yields
        // None, which signs one file per run in sequence.
        if (string.IsNullOrEmpty(value))
            return SigningMode.Parallel;

        var mode = SigningMode.None;
        foreach (var part in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var token = part.AsSpan().Trim();
            if (token.Equals(StringTable4.Get(-662115823).AsSpan(), StringComparison.OrdinalIgnoreCase))
                mode |= SigningMode.Parallel;
            else if (token.Equals(StringTable4.Get(-662115806).AsSpan(), StringComparison.OrdinalIgnoreCase))
                mode |= SigningMode.Batch;
            else
                throw new Exception(string.Format(StringTable4.Get(-662115778), token.ToString()));
        }
        return mode;
    }

    void DispatchSigning(string command, IEnumerable<string> files, SigningMode mode)
    {
        // Batch is checked first, so with both flags all files go to one run, outside the lock
        // because Parallel is set.
        if ((mode & SigningMode.Batch) != 0)
        {
            InvokeSignTool(command, files);
            return;
        }

        if ((mode & SigningMode.Parallel) != 0)
        {
            DebuggableParallel.ForEach(
                files,
                Scheduler.ConfigureParallel(),
                file => InvokeSignTool(command, new[] { file }));
            return;
        }

        foreach (var i in files)
            InvokeSignTool(command, new DeferredEnumerable<string>(i));
    }

    static void InvokeSignTool(string command, IEnumerable<string> files)
    {
        var cb = new CommandLineBuilder();

        foreach (var i in files)
            cb.AppendFileName(i);

        ProcessRunner.RunProcess(command, cb.ToString(), true, TextWriter.Null, null, null, null, null, null);
    }
    #endregion

    #region Certificate Filters

    static bool HasCodeSigningUsage(X509Certificate2 cert)
    {
        var eku = cert.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
        if (eku == null)
            return false;

        // Passes when any enhanced key usage has one of the two friendly names and one of the two
        // OID values; name and value are checked separately.
        return eku.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>().Any(
                   i => i.FriendlyName is "Code Signing" or
                                      "Microsoft Timestamping" &&
                        i.Value is "1.3.6.1.5.5.7.3.3" or
                                   "1.3.6.1.5.5.7.3.8");
    }

    static bool HasDigitalSignatureUsage(X509Certificate2 cert)
    {
        var ku = cert.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
        if (ku == null)
            return true;

        // Key usage must be exactly DigitalSignature, so any extra flag fails.
        if (ku.KeyUsages != X509KeyUsageFlags.DigitalSignature)
            return false;

        var eku = cert.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
        if (eku == null)
            return true;

        return eku.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>().Any(
                   i => i.FriendlyName == "Code Signing" &&
                        i.Value == "1.3.6.1.5.5.7.3.3");
    }
    #endregion

    #region Binding

    [Import]
    public required IParallelConfig Scheduler { private get; init; }

    [Import]
    public required ISettingsSource EnvironmentReader { private get; init; }
    #endregion
}
