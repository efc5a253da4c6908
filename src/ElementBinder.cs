/// <summary>
/// Binder that reads from a header's metadata table using the given image options.
/// </summary>
internal sealed class ElementBinder : BinderBase {
    private Header header;
    private MetadataTable table;
    private ChunkedReader reader;
    private ImageOptions options;
    public ElementBinder(DiscoveryCache cache, ImageOptions options) {
        header = cache.GetHeader();
        table = header.GetMetadata().GetTable();
        this.options = options;
        // The reader is created last and receives this binder, after header, table and options are
        // set.
        reader = new ChunkedReader(this);
    }
}
