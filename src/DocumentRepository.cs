using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The license of one product on this computer: kept in a file, authenticated, renewed and given
/// back through the license server (AuthenticationService), and checked against the server's
/// signature. A license counts as Valid only when the server's key verifies its authentication key
/// for this computer.
/// </summary>
internal sealed class DocumentRepository
{
    readonly ProductContext m_Context;
    readonly string m_StorePath;
    readonly string m_ComputerId;

    public DocumentRepository(ProductContext context, string storePath, string computerId)
    {
        m_Context = context ?? throw new ArgumentNullException(nameof(context));
        m_StorePath = storePath ?? throw new ArgumentNullException(nameof(storePath));
        m_ComputerId = computerId ?? throw new ArgumentNullException(nameof(computerId));
    }

    /// <summary>
    /// The product this repository licenses.
    /// </summary>
    public ProductContext ngv() => m_Context;

    /// <summary>
    /// The stored license, checked; null where none is stored.
    /// </summary>
    public Document2 Load()
    {
        if (!File.Exists(m_StorePath))
            return null;
        Document2 document = Document2.Load(m_StorePath);
        if (document != null)
            __n9339953eef031113b0ba0b6e(document);
        return document;
    }

    /// <summary>
    /// Authenticates the license key for this computer with the license server.
    /// </summary>
    public Document2 __nbe4c0f21eefe067328ab1577(string licenseKey)
    {
        string authenticationKey = new AuthenticationService().AuthenticateSession(m_Context, m_ComputerId, licenseKey, null);
        if (authenticationKey == null)
            return null;
        var document = new Document2(licenseKey, m_ComputerId, authenticationKey);
        __n9339953eef031113b0ba0b6e(document);
        return document;
    }

    /// <summary>
    /// Keeps the license in the store.
    /// </summary>
    public void __nbe4c0f21eefe067328ab1577(Document2 document)
    {
        string folder = Path.GetDirectoryName(Path.GetFullPath(m_StorePath));
        Directory.CreateDirectory(folder);
        document.Save(m_StorePath);
    }

    /// <summary>
    /// Empties the store.
    /// </summary>
    public void __nbe4c0f21eefe067328ab1577()
    {
        if (File.Exists(m_StorePath))
            File.Delete(m_StorePath);
    }

    /// <summary>
    /// Tells the user why the license is not valid.
    /// </summary>
    public void __n1e5973992ac89787a9dabd31(Document2 document)
    {
        CryptoHelper.bjgj(m_Context.aelc(), __nf0106b03ec2cbf3c43396d7f(document));
    }

    /// <summary>
    /// A request for authenticating the license key elsewhere (on a computer that reaches the
    /// server): the key and this computer, without an authentication key.
    /// </summary>
    public Document2 __n8b87f9f5fab3978405e97ed0(string licenseKey)
    {
        var document = new Document2(licenseKey, m_ComputerId, null);
        __n9339953eef031113b0ba0b6e(document);
        return document;
    }

    public void __n8b87f9f5fab3978405e97ed0(string fileName, Document2 document)
    {
        document.Save(fileName);
    }

    /// <summary>
    /// Gives the license back to the server, which frees it for another computer.
    /// </summary>
    public void __nafee581d7a8c6e97dc92612e(Document2 document)
    {
        new AuthenticationService().DeauthenticateSession(m_Context, document.ComputerId, document.AuthenticationKey);
    }

    /// <summary>
    /// Reads a license from a file; null where the file holds none.
    /// </summary>
    public Document2 __nafee581d7a8c6e97dc92612e(string fileName)
    {
        return Document2.Load(fileName);
    }

    /// <summary>
    /// Checks the license: it must carry an authentication key, be for this computer, and the
    /// server's key must verify the authentication key over the product, license key and computer.
    /// </summary>
    public void __n9339953eef031113b0ba0b6e(Document2 document)
    {
        document.SetStatus(Check(document));
    }

    ValidationStatus Check(Document2 document)
    {
        if (document.AuthenticationKey == null)
            return ValidationStatus.Unauthenticated;
        if (document.ComputerId != m_ComputerId)
            return ValidationStatus.InvalidComputer;
        byte[] signature;
        try
        {
            signature = Convert.FromBase64String(document.AuthenticationKey);
        }
        catch (FormatException)
        {
            return ValidationStatus.InvalidKey;
        }
        byte[] signed = Encoding.UTF8.GetBytes(m_Context.aelc() + "\n" + document.LicenseKey + "\n" + document.ComputerId);
        if (!m_Context.blgi().VerifyData(signed, new SHA1CryptoServiceProvider(), signature))
            return ValidationStatus.InvalidSignature;
        return ValidationStatus.Valid;
    }

    /// <summary>
    /// Renews the license's authentication with the server.
    /// </summary>
    public Document2 ngv(Document2 document, bool renew)
    {
        string authenticationKey = new AuthenticationService().ReauthenticateSession(m_Context, m_ComputerId, document.AuthenticationKey, null, renew);
        if (authenticationKey == null)
            return null;
        var renewed = new Document2(document.LicenseKey, m_ComputerId, authenticationKey);
        __n9339953eef031113b0ba0b6e(renewed);
        return renewed;
    }

    /// <summary>
    /// The status line for the license (none where no license is held).
    /// </summary>
    public string __nf0106b03ec2cbf3c43396d7f(Document2 document)
    {
        return document == null ? ValidationStatus.Unauthenticated.ToString() : document.arzk().ToString();
    }

    /// <summary>
    /// What the dialog shows while no license is held: this computer's id, which a request made
    /// elsewhere needs.
    /// </summary>
    public string __n176b92f36cbee82bcb8fa161()
    {
        return m_ComputerId;
    }
}
