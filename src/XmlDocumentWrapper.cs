/*
 * Wraps an XDocument that must be non-null when constructed, and Dispose hands it back through
 * ReleaseDocument.
 */
using System;
using System.Xml.Linq;

sealed partial class XmlDocumentWrapper : IDisposable
{
    XmlDocumentWrapper(XDocument nativeDocument)
    {
        // Only the class itself can call this private constructor, and a null document never
        // reaches SetDocument.
        if (nativeDocument == null)
            throw new ArgumentNullException();

        SetDocument(nativeDocument);
    }

    XDocument _NativeDocument;

    public void Dispose()
    {
        ReleaseDocument();
    }

    static class NodeFilters
    {
        public static Func<XNode, bool> NodeMatcher;
    }
}
