/*
 * DiscoveryCache keeps a buffer and a size for each stream or section (strings, GUIDs, user
 * strings, blobs, tables, code, data, resources and signature), plus lookup dictionaries mapping
 * strings, GUIDs, user strings and blobs to uint positions. It has two modes. The attached
 * constructor builds a MetadataWriter2 from the host, header info and output stream, then
 * initializes from the host's header and the writer's image options. The detached constructor sets
 * the target name and initializes from a given header with fresh, empty options. The remaining
 * types are plain holders of sizes, offsets, index and row ranges, or item lists.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed partial class DiscoveryCache : CacheBase
{
	private StateContext stateContext;

	private Header header;

	private SettingsBase settings;

	private MetadataWriter2 writer;

	private ElementBinder binder;

	private ImageOptions stringsBuffer;

	private Dictionary<string, uint> stringsIndex;

	private ImageOptions guidBuffer;

	private Dictionary<Guid, uint> guidIndex;

	private ImageOptions userStringsBuffer;

	private Dictionary<string, uint> userStringsIndex;

	private ImageOptions blobBuffer;

	/// <summary>
	/// Dictionary's default comparer for byte arrays compares references, so two arrays with equal
	/// contents get separate keys.
	/// </summary>
	private Dictionary<byte[], uint> blobIndex;

	private ImageOptions tablesBuffer;

	private ModuleRecord module;

	private ImageOptions codeBuffer;

	private ImageOptions dataBuffer;

	private ImageOptions resourcesBuffer;

	private ImageOptions signatureBuffer;

	private uint stringsSize;

	private uint guidSize;

	private uint userStringsSize;

	private uint blobSize;

	private uint tablesSize;

	private uint codeSize;

	private uint dataSize;

	private uint resourcesSize;

	private uint signatureSize;

	private Address baseAddress = new Address(8272u);

	private List<RawContent> rawContents = new List<RawContent>();

	private bool isDetached;

	private string targetName;

	public DiscoveryCache(StateContext stateContext, HostBase host, HeaderInfo2 headerInfo, SettingsBase settings, BinaryWriter output)
	{
		this.stateContext = stateContext;
		this.settings = settings;
		// The writer must exist before Initialize, which takes its image options.
		writer = new MetadataWriter2(this, host, headerInfo, output);
		Initialize((Header)host.GetHeader(), writer.GetImageOptions());
	}

	public DiscoveryCache(Header sourceHeader, string targetName)
	{
		// Detached mode has no writer, host or output stream; only the source header and the
		// target name are kept.
		isDetached = true;
		this.targetName = targetName;
		ImageOptions options = new ImageOptions();
		Initialize(sourceHeader, options);
	}
}
internal sealed class HostContext : Header
{
	private HostBase host;

	internal HostContext(HostBase host)
	{
		this.host = host;
	}
}
internal sealed class ItemCollection2 : EntryListBase<ListItem>
{
}
internal sealed class ItemSize : EntityBase, IVisitable2
{
	public uint size;
}
internal sealed class OwnedRange : EntityBase, IVisitable2
{
	public ItemQuery owner;

	public uint offset;

	public uint length;
}
internal sealed class TargetRange : EntityBase, IVisitable2
{
	public BlobKind target;

	public uint startIndex;

	public uint endIndex;
}
internal sealed class CollectionItemList : CollectionBase2<CollectionItem>
{
}
internal sealed class RowRange : EntityBase, IVisitable2
{
	public uint firstRow;

	public uint lastRow;
}
internal sealed class CollectionTargetList : CollectionBase2<CollectionTarget>
{
}
