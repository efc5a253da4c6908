/// <summary>
/// The build's context that the markup writer and its schema resolver, resource key table and
/// record sink are made for (MarkupBinaryWriter, XamlNodeWriter); no file in the build calls a
/// member of it, so it has none.
/// </summary>
internal sealed class BuildContext
{
}
