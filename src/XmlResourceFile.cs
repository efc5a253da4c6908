using System.Xml.Linq;
using System.Linq;
using System;
using System.Collections.Generic;

/// <summary>
/// Wraps a publishing-profile file, which may or may not use a namespace.
/// </summary>
sealed class XmlResourceFile
    : ISettingsWriter
{
    string filePath;
    XDocument document;
    XNamespace xmlNamespace;

    public string FilePath => filePath;

    public void WriteSetting(string value) => filePath = value;

    public void Load()
    {
	XNamespace ns0;
	try
	{
	    document = XDocument.Load(FilePath, LoadOptions.PreserveWhitespace);	    

	    // Namespace detection
	    xmlNamespace = XNamespace.None;
	    ns0 = XNamespace.Get("http://www.talrono.com/evsatia.net/xsd/tool/pkg2");
	    if (document.Root.Name == ns0 + "PublishingProfile")
		xmlNamespace = ns0;
	}
	catch (Exception e)
	{
	    throw new Exception(string.Format("Cannot open the build profile file at {0}.", FilePath), e);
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
	    throw new Exception(string.Format("Cannot save the build profile file at {0}.", FilePath), e);
	}
    }

    IEnumerable<XElement> GetRegistryElements() =>
	document.Root.Elements(xmlNamespace + "Registries").Elements(xmlNamespace + "PublishingRegistry");

    public IEnumerable<string> GetAllValues() =>
	from x in GetRegistryElements()
	from att in x.Attributes("Name")
	select att.Value;

    /// <summary>
    /// Renames only the first registry with a matching name and throws if none matches.
    /// </summary>
    public void SetValue(string a_nameOld, string a_nameNew)
    {
	foreach (var x in GetRegistryElements())
	{
	    var att = x.Attribute("Name");
	    if (att != null && att.Value == a_nameOld)
	    {
		att.Value = a_nameNew;
		return;
	    }
	}

	throw new Exception(string.Format("Registry '{0}' could not be found.", a_nameOld));
    }

    public IEnumerable<string> GetValuesFor(string a_registryName)
    {
	foreach (var x in GetRegistryElements())
	{
	    var att = x.Attribute("Name");
	    if (att == null)
		continue;

	    if (att.Value == a_registryName)
	    {
		// The query is lazy, so later edits to the document change what it yields.
		return from profile in x.Elements(xmlNamespace + "PublishingTarget")
		       from attr in profile.Attributes("Name")
		       select attr.Value;
	    }
	}

	throw new Exception(string.Format("Registry '{0}' could not be found.", a_registryName));
    }

    /// <summary>
    /// The first registry with a matching name is searched for the first target with a matching old
    /// name; either lookup throws when it fails.
    /// </summary>
    public void SetNestedValue(string a_registryName, string a_nameOld, string a_nameNew)
    {
	foreach (var x in GetRegistryElements())
	{
	    var att = x.Attribute("Name");
	    if (att == null)
		continue;

	    if (att.Value == a_registryName)
	    {
		foreach (var t in x.Elements(xmlNamespace + "PublishingTarget"))
		{
		    var reg_att = t.Attribute("Name");
		    if (reg_att != null && reg_att.Value == a_nameOld)
		    {
			reg_att.Value = a_nameNew;
			return;
		    }
		}

		// Only the registry name is placed in the message, and the target name argument is
		// ignored.
		throw new Exception(string.Format("Target '{0}' could not be found.", a_registryName, a_nameOld));
	    }
	}

	throw new Exception(string.Format("Registry '{0}' could not be found.", a_registryName));
    }
}
