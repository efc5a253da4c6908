/*
 * Holds a sortable keyed collection, several resource node data types and an XML-backed list of
 * package identities. The list's document is loaded from a file in the directory of the
 * FileLocation's path, or created empty when that file is missing. Add and Remove edit the
 * document in memory and set a dirty flag. Reset writes those edits out only when the flag is set:
 * it saves the document, or deletes the file once no entries remain, and adjusts the source's
 * elements to match. Storage directory lookup is lazy and cached for the life of the resolver.
 */
using Talrono.FX;
using Talrono.FX.IO;
using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// KeyedCollection whose key comes from a caller-supplied selector. Sorting reorders only the
/// underlying item list; key lookups stay valid because the base dictionary maps keys to items, not
/// to positions.
/// </summary>
internal sealed class SortableKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem> {
	private Func<TItem, TKey> keySelector;
	public SortableKeyedCollection(Func<TItem, TKey> keySelector) {
		if (keySelector == null) {
			throw new ArgumentNullException(StringTable4.airm(-661667271));
		}
		this.keySelector = keySelector;
	}
	public SortableKeyedCollection(Func<TItem, TKey> keySelector, IEqualityComparer<TKey> comparer) : base(comparer) {
		if (keySelector == null) {
			throw new ArgumentNullException(StringTable4.airm(-661667271));
		}
		this.keySelector = keySelector;
	}
	protected override TKey GetKeyForItem(TItem item) {
		return keySelector(item);
	}
	public void SortByKey() {
		SortByKey(Comparer<TKey>.Default);
	}
	/// <summary>
	/// Each item's key is recomputed through the selector on every comparison, so a key-ordered
	/// sort calls it O(n log n) times.
	/// </summary>
	public void SortByKey(IComparer<TKey> comparer) {
		Sort(new DelegateComparer<TItem>((x, y) => comparer.Compare(GetKeyForItem(x), GetKeyForItem(y))));
	}
	public void SortByKey(Comparison<TKey> comparison) {
		Sort(new DelegateComparer<TItem>((x, y) => comparison(GetKeyForItem(x), GetKeyForItem(y))));
	}
	public void Sort() {
		Sort(Comparer<TItem>.Default);
	}
	public void Sort(Comparison<TItem> comparison) {
		Sort(new DelegateComparer<TItem>(comparison));
	}
	/// <summary>
	/// Sorting happens only when the backing Items store is a List&lt;TItem&gt;; otherwise the call
	/// returns with the order unchanged.
	/// </summary>
	public void Sort(IComparer<TItem> comparer) {
		List<TItem> list = Items as List<TItem>;
		if (list != null) {
			list.Sort(comparer);
		}
	}
}
/// <summary>
/// Leaf node: it always reports no children, so a traversal through GetChildren never descends into
/// Weights.
/// </summary>
internal sealed class MetricSample : ResourceNode {
	public int Width2 { get; set; }
	public int Height2 { get; set; }
	public float Scale { get; set; }
	public float Offset { get; set; }
	public float[] Weights { get; set; }
	protected override IEnumerable<ResourceNode> GetChildren() {
		return Enumerable.Empty<ResourceNode>();
	}
}
internal sealed class ItemGroup : ResourceNode {
	public EntryList<RgbColor> Entries { get; set; }
	public string Title { get; set; }
}
internal sealed class ItemBundle2 : DisposableNotifier {
	public FormatVersion3 Header { get; set; }
	public ItemNode Body { get; set; }
	public ChainedNode Signature { get; set; }
	public ItemList<NumericElement> Images { get; set; }
	public ItemList<TypeEntry2> Videos { get; set; }
	public ItemList<DependencyListSource> Extras { get; set; }
	public byte[] Payload { get; set; }
}
internal sealed class GroupedItemSet : ResourceNode {
	public StatsRecord[] Groups { get; set; }
	public NumericElement[] Items { get; set; }
}
internal sealed partial class ReferencePathResolver : ValidatorBase2 {
	private readonly FileLocation source;
	private XDocument document;
	private bool isDirty;
	private string storageDirectory;
	/// <summary>
	/// A missing store file yields an empty root and sets isDirty, so the next Reset writes the
	/// file even if nothing is added.
	/// </summary>
	public ReferencePathResolver(FileLocation location) {
		source = location;
		string path = GetStoreFilePath(location);
		if (File.Exists(path)) {
			document = XDocument.Load(path);
			// An existing file whose root element has a different name is rejected rather than
			// overwritten.
			if (document.Root.Name != StringTable4.airm(-662443017)) {
				throw new InvalidDataException(string.Format(StringTable4.airm(-661667444), path));
			}
		} else {
			document = new XDocument();
			document.Add(new XElement(StringTable4.airm(-662443017)));
			isDirty = true;
		}
	}
	public override SourceMode Mode => SourceMode.File;
	private static string GetStoreFilePath(FileLocation location) {
		return Path.Combine(Path.GetDirectoryName(location.bead), StringTable4.airm(-661667382));
	}
	public static bool Exists(FileLocation location) {
		return File.Exists(GetStoreFilePath(location));
	}
	private IEnumerable<(PackageIdentity, XElement)> GetEntries() {
		return EnumerateEntries(document);
	}
	public override IEnumerable<PackageIdentity> Packages => GetEntries().Select(entry => entry.Item1);
	/// <summary>
	/// Duplicates are found by a linear scan of all entries, so adding n packages costs O(n²) in
	/// total. The text attribute is written only when Empty.Nullify returns non-null for the
	/// metadata text.
	/// </summary>
	public override bool Add(PackageIdentity package, ItemMetadata metadata) {
		if (Packages.Contains(package)) {
			return false;
		}
		XElement element = new XElement(StringTable4.airm(-661979972),
			new XAttribute(StringTable4.airm(-662492336), package.GetPackageName()),
			new XAttribute(StringTable4.airm(-662403769), package.GetVersion()));
		string text = Empty.Nullify(metadata?.Text2);
		if (text != null) {
			element.Add(new XAttribute(StringTable4.airm(-661667238), text));
		}
		document.Root.Add(element);
		isDirty = true;
		OnItemChanged(package, metadata);
		return true;
	}
	public override bool Remove(PackageIdentity package) {
		// Every entry equal to the package is collected, so duplicates already in a loaded file
		// are removed together.
		List<XElement> elements = GetEntries()
			.Where(entry => Equals(entry.Item1, package))
			.Select(entry => entry.Item2)
			.ToList();
		if (elements.Count == 0) {
			return false;
		}
		// Resolving the storage directory before any element is removed means a lookup failure
		// throws while the document is still unchanged.
		GetStorageDirectory();
		foreach (XElement element in elements) {
			element.Remove();
		}
		isDirty = true;
		RemoveEntries(package);
		return true;
	}
	private void OnItemChanged(PackageIdentity package, ItemMetadata metadata) {
	}
	private void RemoveEntries(PackageIdentity package) {
		// The prefix is the storage directory joined with name, separator and version, so only
		// paths under that one package version match.
		string packageDirectory = Path.Combine(GetStorageDirectory(), GetEntryFileName(package));
		List<XElement> elements = new List<XElement>();
		// Matches are collected first and removed afterwards, so the XML tree is not altered while
		// it is being enumerated.
		foreach ((XElement element, string path) in EnumerateElementPaths()) {
			if (FileSystem.PathStartsWith(ResolvePath(path), packageDirectory)) {
				elements.Add(element);
			}
		}
		if (elements.Count != 0) {
			foreach (XElement element in elements) {
				element.Remove();
			}
			source.__n5e0fa0e5e995a314cca0a144();
		}
	}
	/// <summary>
	/// The directory is cached only after a successful lookup; a thrown lookup is retried on the
	/// next call.
	/// </summary>
	private string GetStorageDirectory() {
		if (storageDirectory == null) {
			storageDirectory = ComputeStorageDirectory();
		}
		return storageDirectory;
	}
	private string ComputeStorageDirectory() {
		string directory = FindStorageDirectory();
		if (directory == null) {
			throw new Exception(StringTable4.airm(-661667220));
		}
		return directory;
	}
	/// <summary>
	/// Relative paths are resolved against the source's directory, e.g. source path C:\a\b\p.x and
	/// path ..\c give C:\a\c.
	/// </summary>
	private string ResolvePath(string path) {
		if (Path.IsPathRooted(path)) {
			return Path.GetFullPath(path);
		}
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source.bead), path));
	}
	private static string GetEntryFileName(PackageIdentity package) {
		return package.GetPackageName() + StringTable4.airm(-662455331) + package.GetVersion();
	}
	private string FindStorageDirectory() {
		// Paths are de-duplicated with the file system path comparer before ScalarOrDefault; a
		// null result makes ComputeStorageDirectory throw.
		return EnumeratePaths().Distinct(FileSystem.PathComparer).ScalarOrDefault();
	}
	/// <summary>
	/// Accepts an element with the required attribute value and at most a two-level chain of single
	/// children with fixed names in the element's namespace. Take(2) tells one child from many
	/// without enumerating the rest.
	/// </summary>
	private static bool IsWellFormedElement(XElement element) {
		if (element.Attribute(StringTable4.airm(-662438344))?.Value != StringTable4.airm(-661667364)) {
			return false;
		}
		List<XElement> children = element.Elements().Take(2).ToList();
		if (children.Count != 0) {
			if (children.Count != 1) {
				return false;
			}
			XElement child = children[0];
			if (child.Name != element.Name.Namespace + StringTable4.airm(-662438380)) {
				return false;
			}
			children = child.Elements().Take(2).ToList();
			if (children.Count != 0) {
				if (children.Count != 1) {
					return false;
				}
				child = children[0];
				if (child.Name != element.Name.Namespace + StringTable4.airm(-661667300)) {
					return false;
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Nothing is touched unless an Add, Remove or new document set isDirty. The loop buffers the
	/// matches with ToList before removing any of them.
	/// </summary>
	public override void Reset() {
		if (isDirty) {
			foreach (XElement element in source.__n5b0593c69c15810da0e01618().Where(IsWellFormedElement).ToList()) {
				element.Remove();
				source.__n5e0fa0e5e995a314cca0a144();
			}
			string path = GetStoreFilePath(source);
			// With entries present the document is saved and a file reference is added only if the
			// source has none. With none left, the store file and every file reference are removed
			// instead.
			if (GetEntries().Any()) {
				document.Save(path);
				if (!GetFileElements(source).Any()) {
					XElement element = new XElement(source.__n5e0fa0e5e995a314cca0a144() + StringTable4.airm(-661667321),
						new XAttribute(StringTable4.airm(-662438045), StringTable4.airm(-661667382)));
					source.__n5e0fa0e5e995a314cca0a144(element, false, true);
				}
			} else {
				if (File.Exists(path)) {
					File.Delete(path);
				}
				foreach (XElement element in GetFileElements(source).ToList()) {
					element.Remove();
					source.__n5e0fa0e5e995a314cca0a144();
				}
			}
			isDirty = false;
		}
	}
}
internal sealed class ItemMetadata {
	public string Text2 { get; set; }
	public string[] Tags { get; set; }
}
/// <summary>
/// Children is null until set; GetChildren returns whatever list was assigned, without copying.
/// </summary>
internal sealed class ItemList<T> : ResourceNode where T : ResourceNode {
	private IList<T> children;
	public IList<T> Children() {
		return children;
	}
	public void Children(IList<T> value) {
		children = value;
	}
	protected override IEnumerable<ResourceNode> GetChildren() {
		return Children();
	}
}
/// <summary>
/// Leaf node like MetricSample: its byte data is never exposed as child nodes.
/// </summary>
internal sealed class BinaryRecord : ResourceNode {
	public int Length2 { get; set; }
	public byte[] Data { get; set; }
	public byte Flag { get; set; }
	protected override IEnumerable<ResourceNode> GetChildren() {
		return Enumerable.Empty<ResourceNode>();
	}
}
