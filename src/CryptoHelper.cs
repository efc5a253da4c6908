using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

/// <summary>
/// The license client's cryptography: arguments go to the server encrypted with a fresh session
/// algorithm, whose key and IV travel encrypted with the server's public key; the server's answers
/// come back encrypted with the same session algorithm.
/// </summary>
internal static class CryptoHelper
{
    /// <summary>
    /// Encrypts the arguments of a call (written as XML) with the session algorithm.
    /// </summary>
    public static byte[] alyn(SymmetricAlgorithm algorithm, Hashtable args)
    {
        var text = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
        {
            writer.WriteStartElement("args");
            foreach (DictionaryEntry entry in args)
            {
                writer.WriteStartElement("arg");
                writer.WriteAttributeString("name", (string)entry.Key);
                writer.WriteString((string)entry.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        byte[] plain = Encoding.UTF8.GetBytes(text.ToString());
        using (ICryptoTransform encryptor = algorithm.CreateEncryptor())
            return encryptor.TransformFinalBlock(plain, 0, plain.Length);
    }

    /// <summary>
    /// The session key: the algorithm's key and IV, encrypted with the server's public key.
    /// </summary>
    public static string alyn(RSACryptoServiceProvider serverKey, SymmetricAlgorithm algorithm)
    {
        byte[] keyAndIV = new byte[algorithm.Key.Length + algorithm.IV.Length];
        Buffer.BlockCopy(algorithm.Key, 0, keyAndIV, 0, algorithm.Key.Length);
        Buffer.BlockCopy(algorithm.IV, 0, keyAndIV, algorithm.Key.Length, algorithm.IV.Length);
        return Convert.ToBase64String(serverKey.Encrypt(keyAndIV, false));
    }

    /// <summary>
    /// The key as XML, with or without its private part.
    /// </summary>
    public static string alyn(RSACryptoServiceProvider key, bool includePrivateParameters)
    {
        return key.ToXmlString(includePrivateParameters);
    }

    /// <summary>
    /// Signs the data with the key.
    /// </summary>
    public static byte[] alyn(RSACryptoServiceProvider signingKey, byte[] data)
    {
        return signingKey.SignData(data, new SHA1CryptoServiceProvider());
    }

    /// <summary>
    /// Decrypts a server's answer with the session algorithm.
    /// </summary>
    public static string bjgl(SymmetricAlgorithm algorithm, byte[] response)
    {
        using (ICryptoTransform decryptor = algorithm.CreateDecryptor())
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(response, 0, response.Length));
    }

    /// <summary>
    /// A public key sent as XML.
    /// </summary>
    public static RSACryptoServiceProvider bjgb(string keyXml)
    {
        var key = new RSACryptoServiceProvider();
        key.FromXmlString(keyXml);
        return key;
    }

    /// <summary>
    /// Tells the user of a failure.
    /// </summary>
    public static void bjgj(string title, string message)
    {
        MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }
}
