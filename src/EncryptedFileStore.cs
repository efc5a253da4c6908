/*
 * Keeps two timestamps and a counter in a machine-scoped isolated storage file as Triple
 * DES–encrypted XML. The constructor reads any existing record, passes it to the base class's
 * Touch, and rewrites the record when Touch returns true. Only getStateData assigns the file
 * field, so it must run before setStateData or DeleteResource.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

internal sealed partial class EncryptedFileStore : ExpiringResource
{
    private System.IO.IsolatedStorage.IsolatedStorageFile file;
    TripleDESCryptoServiceProvider cryptProvider = new TripleDESCryptoServiceProvider();
    /// <summary>
    /// Triple DES accepts only 16- or 24-byte keys and an 8-byte IV, so any replacement literal
    /// must keep those ASCII byte lengths.
    /// </summary>
    static byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_24_BYTES");
    static byte[] iv = Encoding.ASCII.GetBytes("IV_PLACE");

    public EncryptedFileStore(string filename, bool crypt, bool ignoreWriteProblem)
        : base(filename, crypt)
    {
        try
        {
            // These defaults reach Touch unchanged when no file exists yet: both times are the
            // current UTC time and the count is zero.
            DateTime lastUpdated = DateTime.UtcNow;
            DateTime lastValidated = lastUpdated;
            int runCount = 0;
            getStateData(filename, ref lastUpdated, ref lastValidated, ref runCount);
            if (Touch(lastUpdated, lastValidated, runCount))
            {
                setStateData(filename, GetCreatedUtc(), DateTime.UtcNow, GetAccessCount());
            }
        }
        catch
        {
            // With ignoreWriteProblem set, any failure here, a corrupt or unreadable record
            // included, is swallowed and construction completes.
            if (!ignoreWriteProblem)
                throw;
        }
    }

    private void getStateData(string filename, ref DateTime lastUpdated, ref DateTime lastValidated, ref int runCount)
    {
        file = System.IO.IsolatedStorage.IsolatedStorageFile.GetMachineStoreForDomain();
        cryptProvider.Key = key;
        cryptProvider.IV = iv;

        // GetFileNames treats the name as a search pattern; a non-empty result means the record
        // exists, otherwise the ref arguments keep the caller's values.
        if (file.GetFileNames(filename).Length > 0)
        {
            using (System.IO.IsolatedStorage.IsolatedStorageFileStream isoStream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(filename, System.IO.FileMode.Open, file))
            {
                using (System.Security.Cryptography.CryptoStream fStream = new System.Security.Cryptography.CryptoStream(isoStream, cryptProvider.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read))
                using (XmlTextReader xmlReader = new XmlTextReader(fStream, XmlNodeType.Element, null))
                {
                    xmlReader.XmlResolver = null;
                    // Elements must appear in exactly this order, matching setStateData; a missing
                    // or reordered element makes ReadStartElement or ReadElementString throw.
                    xmlReader.ReadStartElement(stateNodeName);
                    lastUpdated = DateTime.Parse(xmlReader.ReadElementString(lastUpdatedNodeName), System.Globalization.CultureInfo.InvariantCulture);
                    lastValidated = DateTime.Parse(xmlReader.ReadElementString(lastValidatedNodeName), System.Globalization.CultureInfo.InvariantCulture);
                    runCount = Int32.Parse(xmlReader.ReadElementString(runCountNodeName), System.Globalization.CultureInfo.InvariantCulture);
                    xmlReader.ReadEndElement();
                }
            }
        }
    }

    private void setStateData(string filename, DateTime lastUpdated, DateTime lastValidated, int runCount)
    {
        cryptProvider.Key = key;
        cryptProvider.IV = iv;
        using (System.IO.IsolatedStorage.IsolatedStorageFileStream isoStream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(filename, System.IO.FileMode.OpenOrCreate, file))
        {
            // The nested usings dispose the XML writer, then the CryptoStream, then the file
            // stream; that order lets the CryptoStream write its final padded block before the
            // file is closed.
            using (System.Security.Cryptography.CryptoStream fStream = new System.Security.Cryptography.CryptoStream(isoStream, cryptProvider.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
            {
                using (XmlTextWriter xmlStream = new XmlTextWriter(fStream, Encoding.UTF8))
                {
                    xmlStream.WriteStartElement(stateNodeName);
                    xmlStream.WriteElementString(lastUpdatedNodeName, lastUpdated.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    xmlStream.WriteElementString(lastValidatedNodeName, lastValidated.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    xmlStream.WriteElementString(runCountNodeName, runCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    xmlStream.WriteEndElement();
                }
            }
        }
    }

    protected override void DeleteResource(string filename)
    {
        file.DeleteFile(filename);
    }

    protected override void OnDispose(bool disposing)
    {
        // Nulling the field after disposing makes a second call a no-op.
        if (disposing && file != null)
        {
            file.Dispose();
            file = null;
        }
    }
}
