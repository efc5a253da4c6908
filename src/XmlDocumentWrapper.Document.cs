using System.Xml.Linq;

sealed partial class XmlDocumentWrapper
{
	void SetDocument(XDocument nativeDocument)
	{
		_NativeDocument = nativeDocument;
	}

	void ReleaseDocument()
	{
		_NativeDocument = null;
	}
}
