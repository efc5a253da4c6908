/*
 * Reads the XAML-related assembly-level attributes of an assembly held through a weak reference
 * and caches each result the first time it is requested. These are internals-visible-to names, XML
 * namespace definitions, compatible-namespace pairs, namespace prefixes and the root namespace.
 * Each Get method calls its Read method once and keeps the result in a field, and the Read methods
 * share the attribute data that EnsureAttributeData loads. Reflection-only assemblies are read
 * through CustomAttributeData and other assemblies through Attribute.GetCustomAttributes; xmlns
 * definitions always use CustomAttributeData. Malformed attribute arguments raise
 * XamlSchemaException, and NamespaceChainValidator rejects any chain from the compatible-namespace
 * map in which a namespace repeats.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using System.Xaml;

internal sealed partial class AssemblyXamlInfo
{
	private sealed partial class NamespaceChainValidator
	{
		private AssemblyXamlInfo owner;

		private IDictionary<string, int> depths;

		public NamespaceChainValidator(AssemblyXamlInfo info, Assembly assembly)
		{
			owner = info;
			// Sized from the number of compatible-namespace entries; calling
			// GetCompatibleNamespaces here also forces that map to be read before the walk.
			depths = new Dictionary<string, int>(info.GetCompatibleNamespaces().Count);
			// Used only as a set, with null values; it is cleared for each starting namespace, so
			// each chain is checked on its own.
			Dictionary<string, object> visited = new Dictionary<string, object>();
			foreach (string start in info.GetCompatibleNamespaces().Values)
			{
				visited.Clear();
				string current = start;
				do
				{
					// If a namespace comes back within one chain, following mgn would go round
					// forever, so the walk stops with an error naming the assembly and that
					// namespace.
					if (visited.ContainsKey(current))
					{
						throw new XamlSchemaException(string.Format(StringTable4.airm(-661754943), new object[2]
						{
							assembly.FullName,
							current
						}));
					}
					visited.Add(current, null);
					beog(current);
					// The chain ends when mgn returns null.
					current = mgn(current);
				}
				while (current != null);
			}
		}
	}

	internal sealed partial class XmlnsDefinition
	{
		private string clrNamespace;

		private string xmlNamespace;
	}

	/// <summary>
	/// The reference does not keep the assembly alive; once it is collected, GetAssembly returns
	/// null and the Read methods return empty results.
	/// </summary>
	private WeakReference assemblyReference;

	/// <summary>
	/// Loaded once by EnsureAttributeData and shared by every Read method that needs
	/// CustomAttributeData.
	/// </summary>
	private IList<CustomAttributeData> attributeData;

	private ConcurrentDictionary<string, IList<string>> namespaceTypes;

	private bool flag;

	private ICollection<AssemblyName> internalsVisibleTo;

	private IList<XmlnsDefinition> xmlnsDefinitions;

	private Dictionary<string, string> compatibleNamespaces;

	private Dictionary<string, string> prefixes;

	private string rootNamespace;

	private HeaderParser schemaContext;

	internal AssemblyXamlInfo(Assembly assembly, bool flag)
	{
		assemblyReference = new WeakReference(assembly);
		this.flag = flag;
	}

	/// <summary>
	/// Only the first call queries the assembly; later calls reuse the stored list.
	/// </summary>
	private void EnsureAttributeData()
	{
		if (attributeData == null)
		{
			attributeData = GetAssembly().GetCustomAttributesData();
		}
	}

	/// <summary>
	/// Returns the shorter string and breaks equal lengths toward the ordinally smaller one;
	/// ("ab","c") gives "c" and ("b","a") gives "a".
	/// </summary>
	internal static string PickGreaterName(string first, string second)
	{
		if (first.Length < second.Length)
		{
			return first;
		}
		// Here first is at least as long as second, so this test can pass only when the lengths
		// are equal.
		if (second.Length >= first.Length && StringComparer.Ordinal.Compare(first, second) < 0)
		{
			return first;
		}
		return second;
	}

	public HeaderParser GetSchemaContext()
	{
		return schemaContext;
	}

	public void SetSchemaContext(HeaderParser value)
	{
		schemaContext = value;
	}

	private ICollection<AssemblyName> ReadInternalsVisibleTo()
	{
		Assembly assembly = GetAssembly();
		List<AssemblyName> names = new List<AssemblyName>();
		if (assembly != null)
		{
			// Attributes of a reflection-only assembly cannot be instantiated, so their
			// constructor arguments are read from CustomAttributeData instead.
			if (assembly.ReflectionOnly)
			{
				EnsureAttributeData();
				foreach (CustomAttributeData data in attributeData)
				{
					if (TypeIdentity.AreSameType(data.Constructor.DeclaringType, typeof(InternalsVisibleToAttribute)))
					{
						// An argument that is not a string becomes null, and AddAssemblyName then
						// throws.
						string name = data.ConstructorArguments[0].Value as string;
						AddAssemblyName(names, name, assembly);
					}
				}
				return names;
			}
			foreach (InternalsVisibleToAttribute attribute in Attribute.GetCustomAttributes(assembly, typeof(InternalsVisibleToAttribute)))
			{
				AddAssemblyName(names, attribute.AssemblyName, assembly);
			}
		}
		return names;
	}

	private void AddAssemblyName(List<AssemblyName> names, string name, Assembly assembly)
	{
		// A null name means the attribute carried no usable assembly name, which is reported
		// against the declaring assembly.
		if (name == null)
		{
			throw new XamlSchemaException(string.Format(StringTable4.airm(-661754902), new object[1]
			{
				assembly.FullName
			}));
		}
		// Parse failures from the AssemblyName constructor are wrapped so callers see a single
		// exception type, with the original as the inner exception.
		try
		{
			names.Add(new AssemblyName(name));
		}
		catch (ArgumentException ex)
		{
			throw new XamlSchemaException(string.Format(StringTable4.airm(-661754891), new object[2]
			{
				name,
				assembly.FullName
			}), ex);
		}
		catch (FileLoadException ex)
		{
			throw new XamlSchemaException(string.Format(StringTable4.airm(-661754891), new object[2]
			{
				name,
				assembly.FullName
			}), ex);
		}
	}

	private void AddXmlnsDefinition(IList<XmlnsDefinition> definitions, string xmlNamespace, string clrNamespace, Assembly assembly)
	{
		// The XML namespace must be non-empty, while the CLR namespace only has to be non-null, so
		// an empty CLR namespace is accepted.
		if (string.IsNullOrEmpty(xmlNamespace) || clrNamespace == null)
		{
			throw new XamlSchemaException(string.Format(StringTable4.airm(-661754992), new object[1]
			{
				assembly.FullName
			}));
		}
		XmlnsDefinition definition = new XmlnsDefinition();
		definition.mgj(clrNamespace);
		definition.mgk(xmlNamespace);
		definitions.Add(definition);
	}

	private IList<XmlnsDefinition> ReadXmlnsDefinitions()
	{
		IList<XmlnsDefinition> definitions = new List<XmlnsDefinition>();
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			EnsureAttributeData();
			foreach (CustomAttributeData data in attributeData)
			{
				Type declaringType = data.Constructor.DeclaringType;
				string typeName;
				// Without a declaring type the name passed to nff is null.
				if ((object)declaringType != null)
				{
					typeName = declaringType.FullName;
				}
				else
				{
					typeName = null;
				}
				if (XmlnsTypeNames.nff(typeName))
				{
					// The matched attribute's first two constructor arguments are taken as the XML
					// namespace and the CLR namespace, in that order.
					string xmlNamespace = data.ConstructorArguments[0].Value as string;
					string clrNamespace = data.ConstructorArguments[1].Value as string;
					AddXmlnsDefinition(definitions, xmlNamespace, clrNamespace, assembly);
				}
			}
			// For the one assembly whose full name matches this string-table entry, fifteen fixed
			// definitions follow the ones from its attributes: fourteen under one XML namespace
			// and one under another.
			if (assembly.FullName == StringTable4.airm(-662085042))
			{
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662077884), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084976), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084943), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084753), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084748), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084844), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084814), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084642), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084614), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084708), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084688), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084524), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084600), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108616), StringTable4.airm(-662084565), assembly);
				AddXmlnsDefinition(definitions, StringTable4.airm(-662108764), StringTable4.airm(-662084406), assembly);
			}
			return definitions;
		}
		return definitions;
	}

	private Dictionary<string, string> ReadCompatibleNamespaces()
	{
		Assembly assembly = GetAssembly();
		// Ordinal comparison, so namespaces that differ only in case are separate keys.
		Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.Ordinal);
		if (assembly != null)
		{
			if (assembly.ReflectionOnly)
			{
				EnsureAttributeData();
				foreach (CustomAttributeData data in attributeData)
				{
					if (TypeIdentity.AreSameType(data.Constructor.DeclaringType, typeof(XmlnsCompatibleWithAttribute)))
					{
						string oldNamespace = data.ConstructorArguments[0].Value as string;
						string newNamespace = data.ConstructorArguments[1].Value as string;
						AddCompatibleNamespace(map, oldNamespace, newNamespace, assembly);
					}
				}
				return map;
			}
			foreach (Attribute attribute in Attribute.GetCustomAttributes(assembly, typeof(XmlnsCompatibleWithAttribute)))
			{
				XmlnsCompatibleWithAttribute xmlnsCompatibleWithAttribute = (XmlnsCompatibleWithAttribute)attribute;
				AddCompatibleNamespace(map, xmlnsCompatibleWithAttribute.OldNamespace, xmlnsCompatibleWithAttribute.NewNamespace, assembly);
			}
		}
		return map;
	}

	/// <summary>
	/// Both namespaces must be non-empty.
	/// </summary>
	private void AddCompatibleNamespace(Dictionary<string, string> map, string oldNamespace, string newNamespace, Assembly assembly)
	{
		if (string.IsNullOrEmpty(newNamespace) || string.IsNullOrEmpty(oldNamespace))
		{
			throw new XamlSchemaException(string.Format(StringTable4.airm(-661754945), new object[1]
			{
				assembly.FullName
			}));
		}
		// Each old namespace may map to only one new namespace; a second attribute for the same
		// old namespace throws instead of overwriting.
		if (map.ContainsKey(oldNamespace))
		{
			throw new XamlSchemaException(string.Format(StringTable4.airm(-661754814), new object[2]
			{
				assembly.FullName,
				oldNamespace
			}));
		}
		map.Add(oldNamespace, newNamespace);
	}

	private Dictionary<string, string> ReadPrefixes()
	{
		Assembly assembly = GetAssembly();
		Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.Ordinal);
		if (assembly != null)
		{
			if (assembly.ReflectionOnly)
			{
				EnsureAttributeData();
				foreach (CustomAttributeData data in attributeData)
				{
					if (TypeIdentity.AreSameType(data.Constructor.DeclaringType, typeof(XmlnsPrefixAttribute)))
					{
						string xmlNamespace = data.ConstructorArguments[0].Value as string;
						string prefix = data.ConstructorArguments[1].Value as string;
						AddPrefix(map, xmlNamespace, prefix, assembly);
					}
				}
				return map;
			}
			foreach (Attribute attribute in Attribute.GetCustomAttributes(assembly, typeof(XmlnsPrefixAttribute)))
			{
				XmlnsPrefixAttribute xmlnsPrefixAttribute = (XmlnsPrefixAttribute)attribute;
				AddPrefix(map, xmlnsPrefixAttribute.XmlNamespace, xmlnsPrefixAttribute.Prefix, assembly);
			}
		}
		return map;
	}

	/// <summary>
	/// Keeps a single prefix per XML namespace.
	/// </summary>
	private void AddPrefix(Dictionary<string, string> map, string xmlNamespace, string prefix, Assembly assembly)
	{
		if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(xmlNamespace))
		{
			throw new XamlSchemaException(string.Format(StringTable4.airm(-661754769), new object[1]
			{
				assembly.FullName
			}));
		}
		string existing;
		// The new prefix replaces the stored one only if PickGreaterName chooses it. "local"
		// followed by "l" keeps "l", and "l" followed by "x" keeps "l" because the lengths are
		// equal and "l" sorts first.
		if (!map.TryGetValue(xmlNamespace, out existing) || PickGreaterName(existing, prefix) == prefix)
		{
			map[xmlNamespace] = prefix;
		}
	}

	/// <summary>
	/// Only the first matching attribute is used; the result is null when there is none or the
	/// assembly has been collected.
	/// </summary>
	private string ReadRootNamespace()
	{
		Assembly assembly = GetAssembly();
		if (assembly != null)
		{
			if (assembly.ReflectionOnly)
			{
				EnsureAttributeData();
				foreach (CustomAttributeData data in attributeData)
				{
					if (TypeIdentity.AreSameType(data.Constructor.DeclaringType, typeof(RootNamespaceAttribute)))
					{
						// A non-string argument yields null here as well.
						return data.ConstructorArguments[0].Value as string;
					}
				}
				return null;
			}
			RootNamespaceAttribute rootNamespaceAttribute = (RootNamespaceAttribute)Attribute.GetCustomAttribute(assembly, typeof(RootNamespaceAttribute));
			if ((object)rootNamespaceAttribute != null)
			{
				return rootNamespaceAttribute.Namespace;
			}
		}
		return null;
	}

	private void MakeReadOnly(IDictionary<string, IList<string>> map)
	{
		// The keys are copied first so the map is not being enumerated while its entries are
		// replaced.
		string[] keys = new string[map.Count];
		map.Keys.CopyTo(keys, 0);
		foreach (string key in keys)
		{
			// Each list is wrapped in a read-only view; the underlying list is not copied.
			map[key] = new ReadOnlyCollection<string>(map[key]);
		}
	}

	internal Assembly GetAssembly()
	{
		return (Assembly)assemblyReference.Target;
	}

	internal ConcurrentDictionary<string, IList<string>> GetNamespaceTypes()
	{
		if (namespaceTypes == null)
		{
			namespaceTypes = benv();
		}
		return namespaceTypes;
	}

	internal ICollection<AssemblyName> GetInternalsVisibleTo()
	{
		if (internalsVisibleTo == null)
		{
			internalsVisibleTo = ReadInternalsVisibleTo();
		}
		return internalsVisibleTo;
	}

	internal IList<XmlnsDefinition> GetXmlnsDefinitions()
	{
		if (xmlnsDefinitions == null)
		{
			xmlnsDefinitions = ReadXmlnsDefinitions();
		}
		return xmlnsDefinitions;
	}

	internal Dictionary<string, string> GetCompatibleNamespaces()
	{
		if (compatibleNamespaces == null)
		{
			compatibleNamespaces = ReadCompatibleNamespaces();
		}
		return compatibleNamespaces;
	}

	internal Dictionary<string, string> GetPrefixes()
	{
		if (prefixes == null)
		{
			prefixes = ReadPrefixes();
		}
		return prefixes;
	}

	/// <summary>
	/// Unlike the other getters, this one turns a null result into string.Empty, so an assembly
	/// without a root namespace is also cached and not read again on each call.
	/// </summary>
	internal string GetCachedRootNamespace()
	{
		if (rootNamespace == null)
		{
			string text = ReadRootNamespace();
			if (text == null)
			{
				text = string.Empty;
			}
			rootNamespace = text;
		}
		return rootNamespace;
	}
}
