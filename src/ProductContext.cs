using System;
using System.Security.Cryptography;

/// <summary>
/// What the license client knows of the product it licenses: the product's name on the license
/// server, the address of that server, the server's public key (which encrypts each session key
/// and checks what the server signs) and, for the publisher's own calls, the key that signs them.
/// </summary>
internal sealed class ProductContext
{
    readonly string m_ProductName;
    readonly string m_ServiceUrl;
    readonly RSACryptoServiceProvider m_ServerKey;
    readonly RSACryptoServiceProvider m_SigningKey;

    public ProductContext(string productName, string serviceUrl, RSACryptoServiceProvider serverKey, RSACryptoServiceProvider signingKey = null)
    {
        m_ProductName = productName ?? throw new ArgumentNullException(nameof(productName));
        m_ServiceUrl = serviceUrl ?? throw new ArgumentNullException(nameof(serviceUrl));
        m_ServerKey = serverKey ?? throw new ArgumentNullException(nameof(serverKey));
        m_SigningKey = signingKey;
    }

    /// <summary>
    /// The product's name on the license server.
    /// </summary>
    public string aelc() => m_ProductName;

    /// <summary>
    /// The address of the license server.
    /// </summary>
    public string azao() => m_ServiceUrl;

    /// <summary>
    /// The license server's public key.
    /// </summary>
    public RSACryptoServiceProvider blgi() => m_ServerKey;

    /// <summary>
    /// Signs the arguments of a publisher's call; only a context that holds the signing key can.
    /// </summary>
    public byte[] azan(byte[] data)
    {
        if (m_SigningKey == null)
            throw new InvalidOperationException("The product context holds no signing key.");
        return CryptoHelper.alyn(m_SigningKey, data);
    }
}
