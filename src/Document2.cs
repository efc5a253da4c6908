using System;
using System.IO;
using System.Text;
using System.Xml;

/// <summary>
/// A license as the license client keeps it: the license key, the computer it was authenticated
/// for and the authentication key the license server gave for the two (the server's signature).
/// Its status is set by the repository's check; until then it is Unvalidated.
/// </summary>
internal sealed class Document2
{
    readonly string m_LicenseKey;
    readonly string m_ComputerId;
    readonly string m_AuthenticationKey;
    ValidationStatus m_Status;

    public Document2(string licenseKey, string computerId, string authenticationKey)
    {
        m_LicenseKey = licenseKey ?? throw new ArgumentNullException(nameof(licenseKey));
        m_ComputerId = computerId;
        m_AuthenticationKey = authenticationKey;
    }

    public string LicenseKey => m_LicenseKey;

    public string ComputerId => m_ComputerId;

    public string AuthenticationKey => m_AuthenticationKey;

    /// <summary>
    /// The status of the last check.
    /// </summary>
    public ValidationStatus arzk() => m_Status;

    internal void SetStatus(ValidationStatus status)
    {
        m_Status = status;
    }

    /// <summary>
    /// The license's details as the dialog shows them.
    /// </summary>
    public string bkdi()
    {
        var details = new StringBuilder();
        details.AppendLine(m_LicenseKey);
        if (m_ComputerId != null)
            details.AppendLine(m_ComputerId);
        details.Append(m_Status);
        return details.ToString();
    }

    public void Save(string fileName)
    {
        using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
        {
            writer.WriteStartElement("license");
            writer.WriteElementString("key", m_LicenseKey);
            if (m_ComputerId != null)
                writer.WriteElementString("computer", m_ComputerId);
            if (m_AuthenticationKey != null)
                writer.WriteElementString("authentication", m_AuthenticationKey);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Reads a license written by Save; null where the file holds none.
    /// </summary>
    public static Document2 Load(string fileName)
    {
        var document = new XmlDocument { XmlResolver = null };
        try
        {
            document.Load(fileName);
        }
        catch (XmlException)
        {
            return null;
        }
        string key = document.SelectSingleNode("/license/key")?.InnerText;
        if (key == null)
            return null;
        return new Document2(key, document.SelectSingleNode("/license/computer")?.InnerText, document.SelectSingleNode("/license/authentication")?.InnerText);
    }
}
