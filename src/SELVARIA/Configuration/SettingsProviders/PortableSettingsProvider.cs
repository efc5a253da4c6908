using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;

namespace SELVARIA.Configuration.SettingsProviders
{
    /// <summary>
    /// Provides data storage and retrieval for an application's settings that is relocatable with the application.
    /// The settings are stored in the same folder as the application is, so the application is able to run
    /// from any location on the target file system.
    /// </summary>
    public class PortableSettingsProvider : XmlSettingsProviderBase
    {
        public PortableSettingsProvider()
        {
        }

        public virtual string GetSettingsFileName()
        {
            // ApplicationName may be null, in which case the file is just ".config".
            return ApplicationName + ".config";
        }

        public virtual string GetSettingsDirectoryPath()
        {
            // The entry assembly can be null, for example under unmanaged hosts. GetDirectoryName
            // then returns null and this throws.
            var entryPath = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
            if (entryPath == null)
                throw new Exception("Cannot determine the physical location of the application folder.");
            return entryPath;
        }

        string GetApplicationConfigFilePath()
        {
            return Path.Combine(GetSettingsDirectoryPath(), GetSettingsFileName());
        }

        /// <summary>
        /// Non-roaming values are nested under an element named after the machine, so one portable
        /// file can hold per-machine values next to shared roaming ones.
        /// </summary>
        protected override void SelectSettingsNode(SettingsContext context, SettingsProperty property, ref XmlNode node)
        {
            base.SelectSettingsNode(context, property, ref node);

            //
            // Machine settings.
            //

            if (!IsRoaming(property))
            {
                var machineName = XmlConvert.EncodeLocalName(Environment.MachineName);

                // The encoded machine name is used as an XPath expression and element name.
                var machineNode = node.SelectSingleNode(machineName);
                if (machineNode == null)
                {
                    // The element is created on first access, which changes the document in memory
                    // before any value is set.
                    machineNode = node.OwnerDocument!.CreateElement(machineName);
                    node.AppendChild(machineNode);
                }

                node = machineNode;
            }
        }

        public override void Initialize(string? name, System.Collections.Specialized.NameValueCollection? config)
        {
            if (string.IsNullOrEmpty(name))
                name = "PortableSettingsProvider";

            base.Initialize(name, config);
        }

        /// <summary>
        /// Every settings type and property shares one file, and the versioning in the base class
        /// still applies.
        /// </summary>
        protected override string SelectXmlDocumentFilePath(SettingsContext context, SettingsProperty property)
        {
            return GetApplicationConfigFilePath();
        }

        /// <summary>
        /// Activates the provider.
        /// </summary>
        public static void Use()
        {
        }
    }
}
