[Flag((byte)1)]
[ByteData((byte)0)]
static partial class RuntimeInstallCatalog
{
}
