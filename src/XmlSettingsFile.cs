using System.Xml.Linq;
using System.Linq;
using System;

/// <summary>
/// Wraps an XML configuration file whose elements all live in one fixed namespace; Load must be
/// called before any query.
/// </summary>
sealed class XmlSettingsFile
    : ISettingsWriter
{
    string filePath;
    XDocument document;
    XNamespace xmlNamespace;

    public string FilePath => filePath;

    public void WriteSetting(string value) => filePath = value;

    public void Load()
    {
	try
	{
	    // Whitespace is kept on load and formatting is turned off on save, so the parts of the
	    // file left unedited are written back unchanged.
	    document = XDocument.Load(FilePath, LoadOptions.PreserveWhitespace);

	    xmlNamespace = XNamespace.Get("http://www.talrono.com/evsatia.net/xsd/tool/pkg2");
	}
	catch (Exception e)
	{
	    throw new Exception(string.Format("Cannot open the configuration file at {0}.", FilePath), e);
	}
    }

    public void Commit()
    {
	try
	{
	    document.Save(FilePath, SaveOptions.DisableFormatting);
	}
	catch (Exception e)
	{
	    throw new Exception(string.Format("Cannot save the configuration file at {0}.", FilePath), e);
	}
    }

    /// <summary>
    /// Messages without a Name attribute are skipped.
    /// </summary>
    public string[] GetEntryNames() =>
        (from message in document.Root.Elements(xmlNamespace + "Messages").Elements(xmlNamespace + "Message")
            from attr in message.Attributes("Name")
            select attr.Value).ToArray();

    /// <summary>
    /// When names repeat, only the first matching message is found; null if none matches.
    /// </summary>
    XElement FindMessage(string a_messageName) =>
	(from message in document.Root.Elements(xmlNamespace + "Messages").Elements(xmlNamespace + "Message")
	 let nameAttr = message.Attribute("Name")
	 where nameAttr != null && nameAttr.Value == a_messageName
	 select message).FirstOrDefault();

    XElement GetMessage(string a_messageName)
    {
	var message = FindMessage(a_messageName);
	if (message == null)
	    throw new Exception("The specified message cannot be found.");
	return message;
    }

    public bool RemoveElement(string a_messageName)
    {
	var message = FindMessage(a_messageName);
	if (message == null)
	    return false;
	
	message.Remove();
	return true;
    }

    public string GetElementValue(string a_messageName)
    {
	var body = GetMessage(a_messageName).Element(xmlNamespace + "Body");
	// A message that exists but has no Body returns null, while a message that is missing throws.
	if (body == null)
	    return null;
	return body.Value;
    }
}
