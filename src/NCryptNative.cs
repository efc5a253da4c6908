/*
 * Declares P/Invoke entry points into the Windows CNG key storage library ncrypt.dll for creating
 * a persisted key, setting properties, finalizing, exporting and decrypting. Each call returns an
 * NCryptStatus instead of throwing, so callers must check it.
 */
using System.Runtime.InteropServices;

internal static class NCryptNative
{
	[DllImport("ncrypt.dll", EntryPoint = "NCryptCreatePersistedKey", CharSet = CharSet.Unicode)]
	public static extern NCryptNative2.NCryptStatus CreatePersistedKey(NCryptNative2.ProviderHandle provider, out NCryptNative2.KeyHandle key, string algorithmId, string keyName, uint legacyKeySpec, uint flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptSetProperty", CharSet = CharSet.Unicode)]
	public static extern NCryptNative2.NCryptStatus SetKeyProperty(SafeHandle handle, string property, nint input, int inputSize, uint flags);

	/// <summary>
	/// CNG requires finalizing after creation and property setting, and before the key is exported
	/// or used.
	/// </summary>
	[DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey")]
	public static extern NCryptNative2.NCryptStatus FinalizeKey(NCryptNative2.KeyHandle key, uint flags);

	/// <summary>
	/// Called with a null output buffer, CNG reports the size needed in resultSize.
	/// </summary>
	[DllImport("ncrypt.dll", EntryPoint = "NCryptExportKey", CharSet = CharSet.Unicode)]
	public static extern NCryptNative2.NCryptStatus ExportKey(NCryptNative2.KeyHandle key, nint exportKey, string blobType, nint parameterList, byte[] output, int outputSize, out int resultSize, uint flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptDecrypt")]
	public static extern NCryptNative2.NCryptStatus DecryptData(NCryptNative2.KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, nint paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, NCryptNative2.PaddingInfo flags);
}
