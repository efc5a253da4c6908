using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using Talrono.FX;
using Talrono.FX.IO;
using Talrono.FX.Math;
using Talrono.FX.Tuples;

namespace SELVARIA.Configuration.SettingsProviders
{
    /// <summary>
    /// Represents a base class for all XML settings providers.
    /// </summary>
    public abstract class XmlSettingsProviderBase : SettingsProvider, IApplicationSettingsProvider
    {
        string? m_ApplicationName;

        public override string? ApplicationName
        {
            get => m_ApplicationName;
            set => m_ApplicationName = value;
        }

        /// <summary>
        /// Selects the file path of an XML document that is associated with a settings context.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        protected abstract string SelectXmlDocumentFilePath(SettingsContext context, SettingsProperty property);

        /// <summary>
        /// Gets the current version of the settings.
        /// The default implementation returns <c>null</c>.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        protected virtual Version? GetCurrentVersion(SettingsContext context, SettingsProperty property)
        {
            return null;
        }

        public void Reset(SettingsContext context)
        {
            // Do nothing.
            //
            // According to MSDN, this implementation is correct for this derived class:
            //   ".. all implementing types can do is provide an empty method for it."
        }

        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property)
        {
            // The key's presence alone switches SelectXmlDocument to previous-version mode. Its
            // value is not used.
            var hasPreviousVersionContext = context.ContainsKey(SettingsContextKeys.LoadPreviousVersion);
            if (!hasPreviousVersionContext)
            {
                // If the caller set the key, it is left alone. If it is added here, it is removed
                // in finally, so later current-version reads are not affected.
                context[SettingsContextKeys.LoadPreviousVersion] = null;
            }

            try
            {
                var properties = new SettingsPropertyCollection();
                properties.Add(property);
                var values = GetPropertyValues(context, properties);

                return values[property.Name];
            }
            catch (PreviousVersionNotFoundException)
            {
                // A missing previous version gives a null value, so Upgrade skips the property.
                return new SettingsPropertyValue(property) { PropertyValue = null };
            }
            finally
            {
                if (!hasPreviousVersionContext)
                {
                    context.Remove(SettingsContextKeys.LoadPreviousVersion);
                }
            }
        }

        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        {
            var values = new SettingsPropertyValueCollection();

            // Values are gathered first and written in one batch, so each changed file is saved
            // once.
            foreach (SettingsProperty property in properties)
            {
                //
                // Do not perform upgrade on the properties marked with the NoSettingsVersionUpgradeAttribute.
                //

                var attr = property.Attributes[typeof(NoSettingsVersionUpgradeAttribute)] as NoSettingsVersionUpgradeAttribute;
                if (attr != null)
                    continue;

                var v = GetPreviousVersion(context, property);
                // Null values are skipped so that missing old settings do not overwrite current
                // defaults.
                if (v?.PropertyValue != null)
                    values.Add(v);
            }

            if (values.Count != 0)
                SetPropertyValues(context, values);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlSettingsProviderBase"/> class.
        /// </summary>
        protected XmlSettingsProviderBase()
        {
        }

        void SelectXmlDocumentFilePath(ref string filePath, SettingsContext context, SettingsProperty property, bool isPreviousVersion)
        {
            var version = GetCurrentVersion(context, property);
            if (version != null)
            {
                //
                // The 'filepath' variable contains the current version path.
                // Get the parent directory out of it.
                //
                var parentDirectory = Path.GetDirectoryName(filePath)!;

                //
                // Set version of the settings file.
                //

                if (isPreviousVersion)
                {
                    //
                    // Get the previous version of the settings.
                    //

                    version = GetPreviousVersion(parentDirectory, version);
                    if (version == null)
                        throw new PreviousVersionNotFoundException();
                }

                filePath = Path.Combine(parentDirectory, version.ToString()!, Path.GetFileName(filePath));

                // A version folder without this particular file does not count as a previous
                // version.
                if (isPreviousVersion && !File.Exists(filePath))
                    throw new PreviousVersionNotFoundException();
            }
            else
            {
                // Without a current version there is nothing earlier to look for.
                if (isPreviousVersion)
                    throw new PreviousVersionNotFoundException();
            }
        }

        /// <summary>
        /// Paths are compared with the file system's rules, so differently cased paths on Windows
        /// share one cached document.
        /// </summary>
        readonly Dictionary<string, XmlDocument> m_XmlDocumentCache = new(FileSystem.PathComparer);
        /// <summary>
        /// Results are cached per path and mode, including failures. A missing previous version is
        /// therefore found once per provider instance, even if a folder appears later.
        /// </summary>
        readonly Dictionary<(string filePath, bool isPreviousVersion), object> m_XmlDocumentFilePathCache = new(ValueTupleEqualityComparer.Create(FileSystem.PathComparer, default(IEqualityComparer<bool>)));

        /// <summary>
        /// Selects an XML document that is associated with a settings context.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        protected virtual XmlDocument SelectXmlDocument(SettingsContext context, SettingsProperty property)
        {
            var filePath = SelectXmlDocumentFilePath(context, property);

            var isPreviousVersion = context.ContainsKey(SettingsContextKeys.LoadPreviousVersion);

            //
            // Cache file path resolution.
            //

            var key = (filePath: filePath, isPreviousVersion: isPreviousVersion);
            lock (m_XmlDocumentFilePathCache)
            {
                if (m_XmlDocumentFilePathCache.TryGetValue(key, out var obj))
                {
                    // Rethrowing the cached exception resets its stack trace to this line.
                    if (obj is Exception e)
                        throw e;

                    filePath = (string)obj;
                }
                else
                {
                    try
                    {
                        SelectXmlDocumentFilePath(ref filePath, context, property, isPreviousVersion);
                        obj = filePath;
                    }
                    catch (Exception e) when (!e.IsControlFlowException())
                    {
                        m_XmlDocumentFilePathCache.Add(key, e);
                        throw;
                    }

                    m_XmlDocumentFilePathCache.Add(key, obj!);
                }
            }

            //
            // Search the configuration document cache.
            //

            XmlDocument document;
            lock (m_XmlDocumentCache)
            {
                // Documents stay cached for the provider's lifetime, so changes other processes
                // make to the file are not seen.
                if (m_XmlDocumentCache.TryGetValue(filePath, out var cachedDocument))
                    return cachedDocument;

                //
                // Open the configuration file or create it, if needed.
                //

                document = OpenOrCreateXmlDocument(filePath);
                m_XmlDocumentCache.Add(filePath, document);
            }

            return document;
        }

        static Version? GetPreviousVersion(string directoryPath, Version thisVersion)
        {
            var directory = new DirectoryInfo(directoryPath);
            if (!directory.Exists)
                return null;

            Version? result = null;

            foreach (var subDirectory in directory.EnumerateDirectories())
            {
                // Folders whose names do not parse as versions are ignored. Only strictly older
                // versions count, and the highest is kept.
                if (Version.TryParse(subDirectory.Name, out var v) && v < thisVersion)
                    result = MathEx.Max(result, v);
            }

            return result;
        }

        protected virtual string GetFilePathForXmlDocument(XmlDocument xmlDocument)
        {
            // A reverse lookup by reference, since a document only knows its path through this
            // cache. A document not obtained from SelectXmlDocument throws.
            lock (m_XmlDocumentCache)
            {
                foreach (var i in m_XmlDocumentCache)
                {
                    if (ReferenceEquals(i.Value, xmlDocument))
                        return i.Key;
                }
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Saves an XML document to its physical location.
        /// </summary>
        /// <param name="xmlDocument"></param>
        protected virtual void SaveXmlDocument(XmlDocument xmlDocument)
        {
            //
            // Ensure that the directory exists.
            //
            var filePath = GetFilePathForXmlDocument(xmlDocument);
            var directoryPath = Path.GetDirectoryName(filePath);
            if (directoryPath != null)
            {
                // CreateDirectory does nothing if the folder exists, and it creates every missing
                // parent folder.
                Directory.CreateDirectory(directoryPath);
            }

            xmlDocument.Save(filePath);
        }

        /// <summary>
        /// Selects an XML node that is associated with a settings context.
        /// The default implementation simply takes a root XML document node as-is.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="property"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        protected virtual void SelectSettingsNode(SettingsContext context, SettingsProperty property, ref XmlNode node)
        {
            // With no property path, values sit directly under the root element.
            var nodeName = context[SettingsContextKeys.PropertyPath] as string;
            if (!string.IsNullOrEmpty(nodeName))
            {
                var valueName = context[SettingsContextKeys.CollapsedPropertyPath] as string;
                if (!string.IsNullOrEmpty(valueName))
                {
                    // The combined path is created one element per segment, since a "/" is not
                    // valid in an element name.
                    nodeName = nodeName + "/" + valueName;
                }

                //
                // Settings node.
                //

                foreach (var name in nodeName.Split('/'))
                {
                    var settingsNode = node.SelectSingleNode(name);
                    if (settingsNode == null)
                    {
                        settingsNode = node.OwnerDocument!.CreateElement(name);
                        node.AppendChild(settingsNode);
                    }

                    node = settingsNode;
                }
            }
        }

        protected virtual XmlNode GetSettingsNode(SettingsContext context, SettingsProperty property)
        {
            var document = SelectXmlDocument(context, property);
            XmlNode node = document.DocumentElement!;

            // Node selection may add elements, so it runs under the document lock, the same lock
            // used for reads and writes.
            lock (document)
            {
                SelectSettingsNode(context, property, ref node);
            }

            return node;
        }

        /// <summary>
        /// Gets the application settings property values.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            var values = new SettingsPropertyValueCollection();

            foreach (SettingsProperty property in properties)
            {
                var value = new SettingsPropertyValue(property) { IsDirty = false };

                // A null serialized value means no stored element and no default, so the property
                // value is set to null rather than deserialized.
                value.SerializedValue = GetPropertyValue(context, property);
                if (value.SerializedValue is null)
                    value.PropertyValue = null;

                values.Add(value);
            }

            return values;
        }

        string? GetPropertyValue(SettingsContext context, SettingsProperty property)
        {
            var propertyNode = GetSettingsNode(context, property);

            // Locked on the document, matching the writers, so text is not read while another
            // thread changes it.
            lock (propertyNode.OwnerDocument!)
            {
                propertyNode = propertyNode.SelectSingleNode(property.Name);
                if (propertyNode != null)
                {
                    return propertyNode.InnerText;
                }

                if (property.DefaultValue != null)
                {
                    // A default is returned as serialized text and is never written to the file.
                    return property.DefaultValue.ToString();
                }
            }

            return null;
        }

        protected static bool IsRoaming(SettingsProperty property)
        {
            var manageabilityAttribute = property.Attributes[typeof(SettingsManageabilityAttribute)] as SettingsManageabilityAttribute;
            // Only an explicit Roaming attribute counts. Properties without the attribute are
            // local.
            return manageabilityAttribute?.Manageability == SettingsManageability.Roaming;
        }

        /// <summary>
        /// Sets the application settings property values.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propertyValues)
        {
            var modifiedDocuments = new HashSet<XmlDocument>();

            foreach (SettingsPropertyValue propertyValue in propertyValues)
            {
                SetPropertyValue(context, propertyValue, modifiedDocuments);
            }

            // Documents are saved after all values are applied, and only those whose text actually
            // changed.
            foreach (var document in modifiedDocuments)
            {
                SaveXmlDocument(document);
            }
        }

        void SetPropertyValue(SettingsContext context, SettingsPropertyValue propertyValue, HashSet<XmlDocument> modifiedDocuments)
        {
            XmlNode propertyNode;
            var settingsNode = GetSettingsNode(context, propertyValue.Property);

            var document = settingsNode.OwnerDocument!;

            lock (document)
            {
                //
                // The property node does not exist, so create it.
                //

                propertyNode = settingsNode.SelectSingleNode(propertyValue.Name);
                if (propertyNode == null)
                {
                    propertyNode = document.CreateElement(propertyValue.Name);
                    settingsNode.AppendChild(propertyNode);
                }

                // A null serialized value is stored as an empty element, which is read back as ""
                // rather than null.
                string newNodeText = propertyValue.SerializedValue?.ToString() ?? string.Empty;
                // Ordinal comparison avoids marking the document as changed when the text is the
                // same.
                if (!string.Equals(newNodeText, propertyNode.InnerText, StringComparison.Ordinal))
                {
                    propertyNode.InnerText = newNodeText;

                    //
                    // Mark XML document as modified.
                    //
                    // Will have impact on performance when a lot of settings updates are needed.
                    //

                    modifiedDocuments.Add(document);
                }
            }
        }

        /// <summary>
        /// Opens an existing XML configuration document or creates new one if needed.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected static XmlDocument OpenOrCreateXmlDocument(string filePath)
        {
            var document = new XmlDocument();

            bool loaded = false;
            // A missing or malformed file gives a fresh document. The bad file is overwritten on
            // the next save.
            if (File.Exists(filePath))
            {
                try
                {
                    document.Load(filePath);
                    loaded = true;
                }
                catch (XmlException)
                {
                    document = new XmlDocument();
                }
            }

            if (!loaded)
            {
                //
                // Build minimal configuration file.
                //
                var dec = document.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
                document.AppendChild(dec);

                // The root "configuration" element is what DocumentElement returns in
                // GetSettingsNode.
                var node = document.CreateNode(XmlNodeType.Element, "configuration", string.Empty);
                document.AppendChild(node);
            }

            return document;
        }
    }
}
